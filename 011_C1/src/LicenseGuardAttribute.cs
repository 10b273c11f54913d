/*
 * Detects whether the current call comes through an assembly listed as license-exempt, by matching
 * stack frames against name patterns. Patterns come from two sources kept in one static
 * dictionary: a built-in list marked true, and strings passed to this attribute's constructor
 * marked false. The constructors run when CacheActiveAttributes reads the attributes applied to
 * this assembly. IsCallerLicensed fills the dictionary, then walks the current stack and reports
 * true as soon as any frame's assembly full name contains a pattern's parts in order. The
 * dictionary becomes active only once at least one such attribute is applied; until then each call
 * repeats the setup and returns false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;

/// <summary>
/// Defines controls of which spreadsheet suites that runtime licenses are detected when used on the spreadsheet.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
sealed class LicenseGuardAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseGuardAttribute"/> class.
    /// </summary>
    /// <param name="attributes">
    /// Distinct signature data that identifies the assemblies that use controls that support runtime licensing.
    /// <para/>Semi-colon (;) is used as separators to indicate partial assembly names. 
    /// <para/><b>Examples:</b>
    /// <para/>- Assembly "Spread.Sheets.Views.Windows, PublicKeyToken=327c3516b1b18457, ..." in SpreadsheetNET can be represented by the string "Spread.Sheets;PublicKeyToken=327c3516b1b18457"
    /// </param>
    public LicenseGuardAttribute(params string[] attributes)
    {
        // Each pattern is stored as a key with false, overwriting a built-in entry with the same
        // text, so constructor patterns never match frames from this assembly itself.
        foreach (var item in attributes)
        {
            SpreadAttributes[item] = false;
        }
    }

    private static IDictionary<string, bool> SpreadAttributes => _spreadAttributes;
    /// <summary>
    /// Built-in patterns pair a partial name with a public key token, separated by a semicolon;
    /// their true value lets them match even this assembly.
    /// </summary>
    static readonly List<string> staticAttributes = new List<string>
    {
        "FarPoint.Win.Spread;PublicKeyToken=327c3516b1b18457",
        "FarPoint.Win.Spread;PublicKeyToken=a5fa960294d899e7",
        "GrapeCity.Spreadsheet.WinForms;PublicKeyToken=327c3516b1b18457",
        "GrapeCity.Spreadsheet.WinForms;PublicKeyToken=a5fa960294d899e7",
        "GrapeCity.Win.Spread;PublicKeyToken=327c3516b1b18457",
        "GrapeCity.Win.Spread;PublicKeyToken=a5fa960294d899e7",
        "FarPoint.SpreadDesigner;PublicKeyToken=327c3516b1b18457",
        "FarPoint.SpreadDesigner;PublicKeyToken=a5fa960294d899e7",
    };
    /// <summary>
    /// Null until CacheActiveAttributes succeeds; afterwards it refers to the same dictionary as
    /// _spreadAttributes, not a copy.
    /// </summary>
    static IDictionary<string, bool> _activeSpreadAttributes = null;
    static readonly Dictionary<string, bool> _spreadAttributes = new Dictionary<string, bool>();

    /// <summary>
    /// Checks whether runtime licenses are stored in this application.
    /// </summary>
    internal static bool IsCallerLicensed()
    {
        // Order matters: built-in entries are added first, so constructor entries, created during
        // CacheActiveAttributes, overwrite them.
        PopulateStaticAttributes();
        CacheActiveAttributes();

        if (_activeSpreadAttributes == null || _activeSpreadAttributes.Count == 0)
        {
            return false;
        }

        var thisAssemblyQualifiedName = Assembly.GetExecutingAssembly().FullName;
        if (string.IsNullOrEmpty(thisAssemblyQualifiedName))
        {
            return false;
        }

        // A full name without token text makes the check fail.
        var thisAssemblyToken = GetPublicKeyToken(thisAssemblyQualifiedName);
        if (string.IsNullOrEmpty(thisAssemblyToken))
        {
            return false;
        }

        // Frames from the whole current stack, this method included, are tested; Any stops at the
        // first match.
        var frames = new StackTrace().GetFrames();
        if (frames == null || frames.Length == 0)
        {
            return false;
        }

        return frames.Any(stackFrame => IsDetected(stackFrame, thisAssemblyQualifiedName, thisAssemblyToken));
    }

    static void PopulateStaticAttributes()
    {
        // Already cached
        if (_activeSpreadAttributes != null)
        {
            return;
        }

        // Repeated on each call until the cache is active; the indexer overwrites existing keys,
        // so entries never duplicate.
        foreach (var item in staticAttributes)
        {
            SpreadAttributes[item] = true;
        }
    }

    static void CacheActiveAttributes()
    {
        // Already cached
        if (_activeSpreadAttributes != null)
        {
            return;
        }

        LicenseGuardAttribute[] attributes = null;
        try
        {
            // Reading the attributes instantiates them, which runs the constructor and adds their
            // patterns; a failure here is swallowed and leaves the cache null.
            attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(LicenseGuardAttribute), false) as LicenseGuardAttribute[];
        }
        catch
        {
        }

        if (attributes == null || attributes.Length == 0)
        {
            return;
        }

        if (SpreadAttributes.Count == 0)
        {
            return;
        }

        // Publishes the shared dictionary; later calls skip both setup steps.
        _activeSpreadAttributes = SpreadAttributes;
    }

    static bool IsDetected(StackFrame stackFrame, string thisAssemblyQualifiedName, string thisAssemblyToken)
    {
        var stackFrameAssemblyQualifiedName = GetAssemblyQualifiedName(stackFrame);
        if (string.IsNullOrEmpty(stackFrameAssemblyQualifiedName))
        {
            return false;
        }

        var token = GetPublicKeyToken(stackFrameAssemblyQualifiedName);
        if (string.IsNullOrEmpty(token))
        {
            return false;
        }

        // True only when the frame's full name equals this assembly's, token included.
        var isThisAssembly = string.Equals(stackFrameAssemblyQualifiedName, thisAssemblyQualifiedName) && string.Equals(token, thisAssemblyToken);

        return _activeSpreadAttributes.Any(item => IsDetected(item.Key, stackFrameAssemblyQualifiedName, isThisAssembly, item.Value));
    }

    static string GetAssemblyQualifiedName(StackFrame stackFrame)
    {
        try
        {
            var methodInfo = stackFrame.GetMethod();
            if (methodInfo == null)
            {
                return null;
            }

            // Frames lacking a method or a reflected type yield null and are skipped by the
            // caller.
            var declaringType = methodInfo.ReflectedType;
            if (declaringType == null)
            {
                return null;
            }

            var assembly = declaringType.Assembly;
            if (assembly == null)
            {
                return null;
            }

            return assembly.FullName;
        }
        catch
        {
        }

        return null;
    }

    static string GetPublicKeyToken(string qualifiedName)
    {
        const string tokenString = "PublicKeyToken=";
        var index = qualifiedName.LastIndexOf(tokenString, StringComparison.OrdinalIgnoreCase);
        if (index == -1)
        {
            return null;
        }
        return qualifiedName.Substring(index);
    }

    static bool IsDetected(string item, string assemblyName, bool isThisAssembly, bool isStaticAttributes)
    {
        // Prevent recursive, infinite detection
        if (isThisAssembly && !isStaticAttributes)
        {
            return false;
        }

        var partialNames = item.Split(';');
        if (partialNames == null && partialNames.Length == 0)
        {
            return false;
        }

        var index = 0;
        foreach (var partialName in partialNames)
        {
            index = assemblyName.IndexOf(partialName, index, StringComparison.OrdinalIgnoreCase);
            if (index == -1)
            {
                break;
            }
            index += partialName.Length;
        }

        return index >= 0;
    }
}
