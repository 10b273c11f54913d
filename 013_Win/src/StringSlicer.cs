/*
 * Static helpers that cut a separator-delimited string around a caret position. They return the
 * segment containing the caret, the text before that segment, or the text from the next separator
 * onward. The start is found from the last separator at or before the caret, and the end from the
 * first separator at or after the caret plus tagIndex.
 */
using System;
using System.Windows.Forms;

internal class StringSlicer
{
    /// <summary>
    /// Example: "ab,cd,ef" with separator "," and caret 4 gives start 3 and end 5, so the result is
    /// "cd". An empty range, or a piece that still contains the separator, yields an empty string.
    /// </summary>
    public static string SubstringBetween(string source, string separator, int selectionStart, int tagIndex = 0)
    {
        if (!string.IsNullOrEmpty(source))
        {
            var startIndex = getStartIndex(source, separator, selectionStart);
            var endIndex = getEndIndex(source, separator, selectionStart, tagIndex);

            if (endIndex > startIndex && startIndex <= selectionStart)
            {
                var str = source.Substring(startIndex, endIndex - startIndex);
                if (!str.Contains(separator))
                {
                    return str;
                }
            }
        }

        return string.Empty;
    }

    public static string SubstringBefore(string source, string separator, int selectionStart)
    {
        if (string.IsNullOrEmpty(source))
        {
            return string.Empty;
        }

        // The trailing separator is kept: caret 4 in "ab,cd,ef" gives "ab,".
        return source.Substring(0, getStartIndex(source, separator, selectionStart));
    }

    public static string SubstringAfter(string source, string separator, int selectionStart, int tagIndex = 0)
    {
        if (string.IsNullOrEmpty(source))
        {
            return string.Empty;
        }

        var endIndex = getEndIndex(source, separator, selectionStart, tagIndex);

        // The result starts at the next separator: caret 4 in "ab,cd,ef" gives ",ef".
        return source.Substring(endIndex, source.Length - endIndex);
    }

    private static int getEndIndex(string source, string separator, int selectionStart, int tagIndex)
    {
        var endIndex = source.IndexOf(separator, selectionStart + tagIndex);

        if (endIndex == -1)
        {
            endIndex = source.Length;
        }

        return endIndex;
    }

    private static int getStartIndex(string source, string separator, int selectionStart)
    {
        if (selectionStart == 0)
        {
            return 0;
        }

        var startIndex = source.LastIndexOf(separator, selectionStart);
        // A separator exactly at the caret belongs to the following segment's boundary, so the
        // search restarts separator.Length characters earlier. Example: "ab,cd" with caret 2 finds
        // the comma at 2, retries from 1, finds none and starts at 0.
        if (startIndex == selectionStart)
        {
            startIndex = source.LastIndexOf(separator, selectionStart >= separator.Length 
                ? selectionStart - separator.Length : selectionStart);
        }

        if (startIndex > -1)
        {
            startIndex += separator.Length;
        }
        else
        {
            startIndex = 0;
        }

        return startIndex;
    }
}
