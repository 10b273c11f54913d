using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using C1.Framework;
using C1.Schedule;
using System.Globalization;

namespace C1.Win.Schedule
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class Utils
    {
        /// <summary>
        /// Image cache keyed only by resource name, shared by both GetImage overloads, so the same
        /// name loaded from two assemblies returns whichever was cached first. There is no locking,
        /// so callers are expected to stay on the UI thread.
        /// </summary>
        static Dictionary<string, Image> _imageCollection;

        static Utils()
        {
            _imageCollection = new Dictionary<string, Image>();
        }

        /// <summary>
        /// Loads a named image from this assembly once and then returns the cached instance. A null
        /// result is not cached, so a missing resource is looked up again on every call.
        /// </summary>
        public static Image GetImage(string name)
        {
            if (_imageCollection.ContainsKey(name)) return _imageCollection[name];

            Image image = ResourceLoader.GetImage(typeof(Utils).Assembly, name);
            if (image != null)
            {
                _imageCollection.Add(name, image);
                return image;
            }
            else
                return null;
        }

        /// <summary>
        /// Same as the overload above but loads from the given assembly. A hit cached by either
        /// overload is returned without touching asm.
        /// </summary>
        public static Image GetImage(Assembly asm, string name)
        {
            if (_imageCollection.ContainsKey(name)) return _imageCollection[name];

            Image image = ResourceLoader.GetImage(asm, name);
            if (image != null)
            {
                _imageCollection.Add(name, image);
                return image;
            }
            else
                return null;
        }

        /// <summary>
        /// Converts C# date pattern string to the pattern string allowed by BaseDateEditor.
        /// </summary>
        /// <param name="sDateFormat">The pattern to convert.</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns>Corresponding pattern for BaseDateEditor.</returns>
        internal static string ParseDateFormatIntoDatePattern(string sDateFormat, CultureInfo culture)
        {
            DateTimeFormatInfo info = culture.DateTimeFormat;

            string result = sDateFormat;
            // Only single-character standard format specifiers are mapped. Longer strings are
            // already custom patterns and pass through unchanged.
            if (sDateFormat.Length <= 1)
            {
                switch (sDateFormat)
                {
                    case "d":
                    case "g":
                    // An empty format falls back to the short date pattern, the same as "d".
                    case "":
                    case "G":
                        result = info.ShortDatePattern;
                        break;
                    // Full date/time specifiers map to the long date pattern only, because this
                    // editor shows the date part alone. Other single letters such as "M" or "y"
                    // are returned as they are.
                    case "D":
                    case "f":
                    case "U":
                    case "F":
                        result = info.LongDatePattern;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts C# date pattern string to the pattern string allowed by BaseDateEditor.
        /// </summary>
        /// <param name="sDateFormat">The pattern to convert.</param>
        /// <returns>Corresponding pattern for BaseDateEditor using global culture.</returns>
        internal static string ParseDateFormatIntoDatePattern(string sDateFormat)
        {
            return ParseDateFormatIntoDatePattern(sDateFormat, CalendarInfo.Culture);
        }

        /// <summary>
        /// Converts C# time pattern string to the pattern string allowed by BaseDateTimeEditor.
        /// </summary>
        /// <param name="sTimeFormat">The pattern to convert.</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns>Corresponding pattern for BaseDateTimeEditor.</returns>
        internal static string ParseTimeFormatIntoTimePattern(string sTimeFormat, CultureInfo culture)
        {
            DateTimeFormatInfo info = culture.DateTimeFormat;

            string result = sTimeFormat;
            // Single-letter time specifiers are expanded so the editor gets a usable pattern.
            // Longer strings pass through unchanged.
            if (sTimeFormat.Length <= 1)
            {
                switch (sTimeFormat)
                {
                    // A lone "H" or "h" would be read as a standard format specifier, so the "%"
                    // prefix forces the custom hour field. For example "H" becomes "%H", giving
                    // "9" for 09:00. An empty format is treated as "H".
                    case "":
                    case "H":
                        result = "%H";
                        break;
                    case "h":
                        result = "%h";
                        break;
                    case "t":
                        result = info.ShortTimePattern;
                        break;
                    case "T":
                        result = info.LongTimePattern;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts C# time pattern string to the pattern string allowed by BaseDateTimeEditor.
        /// </summary>
        /// <param name="sTimeFormat">The pattern to convert.</param>
        /// <returns>Corresponding pattern for BaseDateTimeEditor using global culture.</returns>
        internal static string ParseTimeFormatIntoTimePattern(string sTimeFormat)
        {
            return ParseTimeFormatIntoTimePattern(sTimeFormat, CalendarInfo.Culture);
        }

        /// <summary>
        /// Converts string value to char value.
        /// If string contains numeric - if this number is valid UTF-32 character - converts using to UTF32.
        /// First char used as default value.
        /// </summary>
        /// <param name="source">String value to convert.</param>
        /// <returns>Converted char or nullable value if source string is empty.</returns>
        internal static char? GetCharFromString(string source)
        {
            if (source.Length > 0)
            {
                int charIndex;
                // A single digit is taken literally, so "5" gives '5'. Only strings of two or more
                // characters are tried as a UTF-32 code point, for example "65" gives 'A'.
                if (source.Length > 1 && Int32.TryParse(source, out charIndex))
                {
                    try
                    {
                        // Only the first UTF-16 unit is kept, so a code point above 0xFFFF yields
                        // just its high surrogate.
                        return Char.ConvertFromUtf32(charIndex)[0];
                    }
                    catch
                    {
                    }
                }
                return source[0];
            }
            else
                return null;
        }
    }
}
