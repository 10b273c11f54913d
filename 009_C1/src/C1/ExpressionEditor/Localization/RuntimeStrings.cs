using System;
using System.Text.RegularExpressions;
using System.Text;
namespace C1.ExpressionEditor.Localization
{
/// <summary>
/// Provides access to localized runtime strings.
/// </summary>
public class RuntimeStrings
{
private static string GetAssemblyName()
{
string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
// Design client assemblies load resources from themselves instead of the runtime assembly name.
if (assemblyName.EndsWith("Design.Client"))
{
return assemblyName;
}
// The last dotted numeric run in the assembly name is taken as the version suffix. For example,
// "C1.Win.ExpressionEditor.8" yields ".8". A name with no such run gets no suffix.
Regex versionRegex = new Regex("\\.[0-9][0-9\\.]*");
MatchCollection matches = versionRegex.Matches(assemblyName);
string version = matches.Count > 0 ? matches[matches.Count - 1].Value : string.Empty;
return "C1.Win.ExpressionEditor" + version;
}

/// <summary>
/// Runs in the static initializer, so a failed assembly load or a bad name surfaces as a
/// TypeInitializationException on first use of any string.
/// </summary>
private static System.Resources.ResourceManager resources = new System.Resources.ResourceManager("C1.Win.ExpressionEditor.Shared.Localization.RuntimeLocalizationStrings", System.Reflection.Assembly.Load(GetAssemblyName()));

/// <summary>
/// Localized descriptions of localizable objects.
/// </summary>
public static class Description
{
	/// <summary>
	/// Looks up a localized descriptions of localizable objects.
	/// </summary>
    public static string GetConstant(string name)
    {
        return resources.GetString("Constants." + name);
    }
    
    /// <summary>
	/// Looks up a localized descriptions of localizable objects.
    /// </summary>
    public static string GetOperator(string name)
    {
        return resources.GetString("Operators." + name);
    }
    
    /// <summary>
    /// Looks up a localized descriptions of localizable objects.
    /// </summary>
    public static string GetArgument(string name)
    {
        return resources.GetString("Arguments." + name);
    }
    
    /// <summary>
    /// Looks up a localized descriptions of localizable objects.
    /// </summary>
    public static string GetFunction(string name)
    {
        return resources.GetString("Functions." + name);
    }
}

/// <summary>
/// Localized categories.
/// </summary>
public static class Categories
{
	private static string GetString(System.Reflection.MethodBase mi) 
	{ 
        // Drops the first four characters of the accessor name, which is the "get_" prefix of a
        // property getter. For example, get_Functions becomes Functions.
        StringBuilder key = new StringBuilder(mi.Name.Substring(4));
        // Prefixes each enclosing type name but stops before the outermost type, so the key for
        // Categories.Functions is "Categories.Functions", without RuntimeStrings.
        for (Type type = mi.DeclaringType; type.DeclaringType != null; type = type.DeclaringType)
        {
            key.Insert(0, ".");
            key.Insert(0, type.Name);
        }
        return resources.GetString(key.ToString());
	}

	/// <summary>
	///  Looks up the localized name of the functions category.
	/// </summary>
    public static string Functions
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to AggregateFuncs.
    /// </summary>
    public static string Aggregate
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to TextFuncs.
    /// </summary>
    public static string Text
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to DateTimeFuncs.
    /// </summary>
    public static string DateTime
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to LogicalFuncs.
    /// </summary>
    public static string Logical
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up the localized name of the math functions category.
    /// </summary>
    public static string Math
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to ConvertFuncs.
    /// </summary>
    public static string Convert
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }

    /// <summary>
    ///  Looks up a localized string similar to Operators.
    /// </summary>
    public static string Operators
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Fields.
    /// </summary>
    public static string Fields
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Constants.
    /// </summary>
    public static string Constants
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
}

/// <summary>
/// Localized error messages.
/// </summary>
public static class Errors
{
	private static string GetString(System.Reflection.MethodBase mi) 
	{ 
        // Same key scheme as in Categories: the "get_" prefix is removed and the nested type names
        // are prepended. For example, Errors.SyntaxError gives the key "Errors.SyntaxError".
        StringBuilder key = new StringBuilder(mi.Name.Substring(4));
        for (Type type = mi.DeclaringType; type.DeclaringType != null; type = type.DeclaringType)
        {
            key.Insert(0, ".");
            key.Insert(0, type.Name);
        }
        return resources.GetString(key.ToString());
	}

	/// <summary>
	/// Looks up a localized error message by type.
	/// </summary>
    public static string GetErrorByName(string type)
    {
        // Error types are mapped to the property of the same name through reflection, so each
        // error type name must match a property of Errors exactly. An unknown name returns an
        // empty string.
        System.Reflection.PropertyInfo pi = typeof(Errors).GetProperty(type);
        if (pi != null)
            return pi.GetValue(null, null).ToString();
        return string.Empty;
    }
	
	/// <summary>
	///  Looks up a localized string similar to {0}:{1}.
	/// </summary>
    public static string Message
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
	
	/// <summary>
	///  Looks up a localized string similar to Can not find final bracket.
	/// </summary>
    public static string CanNotFindFinalBracket
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Can not find final date delimiter (#).
    /// </summary>
    public static string CanNotFindFinalDateDelimiter
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Incorrect date format (mm/dd/yyyy).
    /// </summary>
    public static string IncorrectDateFormat
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Can not find final quote (").
    /// </summary>
    public static string CanNotFindFinalQuote
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Can not find final square bracket.
    /// </summary>
    public static string CanNotFindFinalSquareBracket
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Expression expected.
    /// </summary>
    public static string ExpressionExpected
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to A field or variable with the given name was not found.
    /// </summary>
    public static string FieldOrVariableDidNotFound
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Identifier expected.
    /// </summary>
    public static string IdentifierExpected
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Syntax error.
    /// </summary>
    public static string SyntaxError
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Too few parameters in function.
    /// </summary>
    public static string TooFewParameters
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Too many parameters in function.
    /// </summary>
    public static string TooManyParameters
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Unbalanced parenthesis.
    /// </summary>
    public static string UnbalancedParenthesis
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Unexpected error.
    /// </summary>
    public static string UnexpectedError
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Unexpected identifier.
    /// </summary>
    public static string UnexpectedIdentifier
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to An error occurred during data comparison.
    /// </summary>
    public static string ComparisonError
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    ///  Looks up a localized string similar to Alias with the given name already exists.
    /// </summary>
    public static string DuplicateAliasError
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
    
    /// <summary>
    /// Looks up a localized string similar to Incorrect alias name.
    /// </summary>
    public static string IncorrectAliasError
    {
        get
        {
            return GetString(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
}}}
