using global::C1.Util.Licensing;
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.Linq;
using global::System.Reflection;

namespace C1.Util.Licensing
{
    /// <summary>
    /// Lists, per assembly, extra caller patterns that may use the component under a demo licence.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
    sealed class SpreadLicenseAttribute : Attribute
    {
        /// <summary>
        /// Patterns given through the attribute are stored with false. This means frames from this
        /// assembly itself are not matched against them.
        /// </summary>
        public SpreadLicenseAttribute(params string[] res)
        {
            foreach (string item in res)
            {
                _allowedLocations[item] = false;
            }
        }

        /// <summary>
        /// Backing dictionary shared by every instance of the attribute and by the static checks.
        /// </summary>
        private static IDictionary<string, bool> _allowedLocations
        {
            get { return _allowedLoc; }
        }

        /// <summary>
        /// Returns true when any frame on the current call stack comes from an allowed location.
        /// Returns false when no locations are configured or when names or tokens cannot be read.
        /// </summary>
        internal static bool CheckLocation()
        {
            _SetAllowedLocations();
            _Split();
            if (_locations == null || _locations.Count == 0)
            {
                return false;
            }
            string thisAssemblyQualifiedName = Assembly.GetExecutingAssembly().FullName;

            if (string.IsNullOrEmpty(thisAssemblyQualifiedName))
            {
                return false;
            }
            string thisAssemblyToken = _GetAssemblyToken(thisAssemblyQualifiedName);
            if (string.IsNullOrEmpty(thisAssemblyToken))
            {
                return false;
            }
            StackFrame[] stackFrames = new StackTrace().GetFrames() as StackFrame[];
            if (stackFrames == null || stackFrames.Length == 0)
            {
                return false;
            }
            return stackFrames.Any(stackFrame => CheckLocationIfAllowed(stackFrame, thisAssemblyQualifiedName, thisAssemblyToken));
        }

        /// <summary>
        /// Built-in locations are stored with true, which also lets them match frames from this
        /// assembly.
        /// </summary>
        private static void _SetAllowedLocations()
        {
            if (_locations != null)
            {
                return;
            }
            foreach (string location in _hardCodedLocations)
            {
                _allowedLocations[location] = true;
            }
        }

        /// <summary>
        /// Fills the location table only when this assembly carries at least one such attribute.
        /// Otherwise the table stays null and the check returns false on every call.
        /// </summary>
        private static void _Split()
        {
            if (_locations != null)
            {
                return;
            }
            SpreadLicenseAttribute[] attributeItems = null;
            try
            {
                // Reading the attributes runs their constructors, which register their patterns in
                // the shared dictionary.
                attributeItems = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SpreadLicenseAttribute), false) as SpreadLicenseAttribute[];
            }
            catch
            {
            }

            if (attributeItems == null || attributeItems.Length == 0)
            {
                return;
            }
            if (_allowedLocations.Count == 0)
            {
                return;
            }
            _locations = _allowedLocations;
        }

        private static bool CheckLocationIfAllowed(StackFrame stackFrame, string assemblyQualifiedName, string assemblyToken)
        {
            string stackFrameAssemblyQualifiedName = _TryGetAssemblyQualifiedName(stackFrame);
            if (string.IsNullOrEmpty(stackFrameAssemblyQualifiedName))
            {
                return false;
            }
            string stackFrameAssemblyToken = _GetAssemblyToken(stackFrameAssemblyQualifiedName);
            if (string.IsNullOrEmpty(stackFrameAssemblyToken))
            {
                return false;
            }
            // A frame counts as this assembly only when both the full name and the token are
            // equal.
            bool isThisAssembly = string.Equals(stackFrameAssemblyQualifiedName, assemblyQualifiedName)
                && string.Equals(stackFrameAssemblyToken, assemblyToken);
            return _locations.Any(token => IsAllowedStackFrame(token.Key, stackFrameAssemblyQualifiedName, isThisAssembly, token.Value));
        }

        private static string _TryGetAssemblyQualifiedName(StackFrame stackFrame)
        {
            try
            {
                MethodBase method = stackFrame.GetMethod();

                if (method == null)
                {
                    return null;
                }
                var declaringType = method.ReflectedType;
                if (declaringType == null)
                {
                    return null;
                }
                var declaringTypeAssembly = declaringType.Assembly;
                if (declaringTypeAssembly == null)
                {
                    return null;
                }
                return declaringTypeAssembly.FullName;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the text from the last "PublicKeyToken=" to the end, for example
        /// "PublicKeyToken=abc". Returns null when the text is absent.
        /// </summary>
        private static string _GetAssemblyToken(string assemblyQualifiedName)
        {
            var lastTokenStart = assemblyQualifiedName.LastIndexOf("PublicKeyToken=", StringComparison.OrdinalIgnoreCase);
            if (lastTokenStart == -1)
            {
                return null;
            }
            return assemblyQualifiedName.Substring(lastTokenStart);
        }

        /// <summary>
        /// A pattern is a ';'-separated list of parts that must all appear in the assembly name, in
        /// order and without overlap, ignoring case.
        /// </summary>
        private static bool IsAllowedStackFrame(string fullTypeNameToCheck, string stackFrameAssemblyQualifiedName, bool isThisAssembly, bool checkTheEntireBlock)
        {
            if (isThisAssembly && !checkTheEntireBlock)
            {
                return false;
            }
            string[] items = fullTypeNameToCheck.Split(';');
            if (items == null && items.Length == 0)
            {
                return false;
            }
            int lastIndex = 0;
            foreach (string token in items)
            {
                lastIndex = stackFrameAssemblyQualifiedName.IndexOf(token, lastIndex, StringComparison.OrdinalIgnoreCase);
                if (lastIndex == -1)
                {
                    break;
                }

                lastIndex += token.Length;
            }
            // lastIndex is -1 only when a part was not found.
            return lastIndex >= 0;
        }


        /// <summary>
        /// Each entry holds an assembly-name prefix and a required public-key token, which must
        /// appear in that order.
        /// </summary>
        private static readonly List<string> _hardCodedLocations = new List<string>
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


        private static IDictionary<string, bool> _locations = null;

        private static readonly IDictionary<string, bool> _allowedLoc = new Dictionary<string, bool>();
    }
}
