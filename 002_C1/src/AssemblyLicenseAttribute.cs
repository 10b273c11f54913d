/*
 * Decides whether license checks may be skipped by walking the current call stack and testing each
 * frame's assembly against a table of name and public-key-token patterns. The table is one static
 * dictionary shared by the class: a built-in list is entered with true, and every instance of this
 * attribute on the compiled assembly adds its own patterns with false. CallerIsAuthorized fills
 * the table on first use, keeps it in _cachedTokens once at least one attribute is found, and then
 * asks IsCallerInTokenAssembly and IsMatch to test frames against each entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

/// <summary>
/// Exclude the specified assemblies in this assembly to ignore license checks.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
internal sealed class AssemblyLicenseAttribute : Attribute
{
    // The constructor is called when the attribute is set.
    public AssemblyLicenseAttribute(params string[] value)
    {
        foreach (string token in value)
        {
            // The indexer overwrites rather than adds, so a repeated pattern causes no exception;
            // the constructor runs again each time the attributes are read, and any pattern it
            // sets ends up false, even one from the built-in list.
            _allTokens[token] = false;
        }
    }

    private static IDictionary<string, bool> _allTokens
    {
        get { return _allTokensMap; }
    }

    /// <summary>
    /// These entries are stored with true, which lets them match frames that belong to this
    /// assembly itself (see IsMatch).
    /// </summary>
    private static readonly List<string> _internalTokens = new List<string>()
    {
        @"FarPoint.Win.Spread;PublicKeyToken=327c3516b1b18457", @"FarPoint.Win.Spread;PublicKeyToken=a5fa960294d899e7",
        @"GrapeCity.Spreadsheet.WinForms;PublicKeyToken=327c3516b1b18457", @"GrapeCity.Spreadsheet.WinForms;PublicKeyToken=a5fa960294d899e7",
        @"GrapeCity.Win.Spread;PublicKeyToken=327c3516b1b18457", @"GrapeCity.Win.Spread;PublicKeyToken=a5fa960294d899e7",
        @"FarPoint.SpreadDesigner;PublicKeyToken=327c3516b1b18457", @"FarPoint.SpreadDesigner;PublicKeyToken=a5fa960294d899e7"
    };

    /// <summary>
    /// Stays null until attributes are found; once set it is the same dictionary object as
    /// _allTokensMap, so later constructor runs still write into it.
    /// </summary>
    private static IDictionary<string, bool> _cachedTokens = null;
    private static readonly IDictionary<string, bool> _allTokensMap = new Dictionary<string, bool>();

    internal static bool CallerIsAuthorized()
    {
        if (_cachedTokens == null)
        {
            // Runs on every call until caching succeeds, and must come before the attributes are
            // read so that the constructors can then add their own entries.
            foreach (string token in _internalTokens) { _allTokens[token] = true; }
        }

        // Get attributes and add tokens if required
        if (_cachedTokens == null)
        {
            AssemblyLicenseAttribute[] attributes = null;
            try
            {
                // Reading the attributes creates their instances, which is what runs the
                // constructor and fills the table; if there are none or reading throws, nothing is
                // cached and the method returns false.
                attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyLicenseAttribute), false)
                    as AssemblyLicenseAttribute[];
            }
            catch { }

            if (attributes != null && attributes.Length > 0 && _allTokens.Count > 0) // Not null and has tokens declared.
            {
                _cachedTokens = _allTokens;
            }
        }

        if (_cachedTokens == null || _cachedTokens.Count == 0) { return false; }

        string thisAssemblyQualifiedName = Assembly.GetExecutingAssembly().FullName;
        if (string.IsNullOrEmpty(thisAssemblyQualifiedName)) { return false; }

        // The token text keeps its prefix, e.g. a full name ending "PublicKeyToken=null" gives
        // "PublicKeyToken=null", which is not empty.
        string thisAssemblyToken = GetTokenFromAssemblyQualifiedName(thisAssemblyQualifiedName);
        if (string.IsNullOrEmpty(thisAssemblyToken)) { return false; }

        // Get the caller when calling this.
        StackFrame[] stackFrames = new StackTrace().GetFrames();
        if (stackFrames == null || stackFrames.Length == 0) { return false; }
        // True as soon as any frame, at any depth, comes from a matching assembly, not just the
        // direct caller.
        return stackFrames.Any(stackFrame =>
            IsCallerInTokenAssembly(stackFrame, thisAssemblyQualifiedName, thisAssemblyToken));
    }

    private static bool IsCallerInTokenAssembly(StackFrame stackFrame, string thisAssemblyQualifiedName, string thisAssemblyPublicKeyToken)
    {
        string stackFrameAssemblyQualifiedName = GetCallingAssemblyQualifiedName(stackFrame);
        if (string.IsNullOrEmpty(stackFrameAssemblyQualifiedName)) { return false; }

        string callingAssemblyPublicKeyToken = GetTokenFromAssemblyQualifiedName(stackFrameAssemblyQualifiedName);
        if (string.IsNullOrEmpty(callingAssemblyPublicKeyToken)) { return false; }

        // Marks frames running in this same assembly, so IsMatch can refuse user-declared patterns
        // for them.
        bool isThisAssembly = string.Equals(stackFrameAssemblyQualifiedName, thisAssemblyQualifiedName)
            && string.Equals(callingAssemblyPublicKeyToken, thisAssemblyPublicKeyToken);
        return _cachedTokens.Any(token => 
            IsMatch(token.Key, stackFrameAssemblyQualifiedName, isThisAssembly, token.Value));
    }

    private static string GetCallingAssemblyQualifiedName(StackFrame stackFrame)
    {
        try
        {
            MethodBase callingMethod = stackFrame.GetMethod();
            if (callingMethod == null) { return null; }
            // ReflectedType is null for module-level methods, which are then treated as matching
            // nothing.
            Type type = callingMethod.ReflectedType;
            if (type == null) { return null; }
            Assembly assembly = type.Assembly;
            if (assembly == null) { return null; }
            return assembly.FullName;
        }
        catch { }
        return null;
    }

    private static string GetTokenFromAssemblyQualifiedName(string assemblyQualifiedName)
    {
        // The last occurrence is used, and Substring keeps everything from it to the end of the
        // name.
        int index = assemblyQualifiedName.LastIndexOf("PublicKeyToken=", StringComparison.OrdinalIgnoreCase);
        if (index == -1) { return null; }
        return assemblyQualifiedName.Substring(index);
    }

    private static bool IsMatch(string key, string sourceName, bool isThisAssembly, bool ignoreInThisAssembly)
    {
        // A user-declared entry (false) never matches a frame from this assembly; only built-in
        // entries (true) can.
        if (isThisAssembly && !ignoreInThisAssembly) { return false; } // To prevent circular check.

        // These are the segments separated by ';'.
        string[] segments = key.Split(';');
        if (segments == null || segments.Length == 0) { return false; }

        int indexOf = 0;
        foreach (string segment in segments)
        {
            indexOf = sourceName.IndexOf(segment, indexOf, StringComparison.OrdinalIgnoreCase);
            if (indexOf == -1) { break; }
            indexOf += segment.Length;
        }
        // A missed segment breaks with -1; otherwise the end offset of the last match is
        // non-negative.
        return indexOf >= 0;
    }
}
