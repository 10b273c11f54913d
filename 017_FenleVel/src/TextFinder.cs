/*
 * Returns the start indices of one string inside another, scanning forward or backward from a
 * start position within a length limit, optionally ignoring case and keeping only whole-word
 * matches.
 */
using System;

internal class TextFinder
{
    public static int[] FindOccurrences(string what, string where, int startpos, int maxlenght, int maxcount, bool forward, bool casesensitive, bool wholeword)
    {
        System.Collections.Generic.List<int> indices = new System.Collections.Generic.List<int>();
        if (!casesensitive)
        {
            what = what.ToLower();
            where = where.ToLower();
        }
        // int.MaxValue means no limit, so the window spans the whole string.
        if (maxlenght == int.MaxValue) maxlenght = where.Length;
        if (forward)
        {
            // startpoint is the exclusive end of the window; for "bc" in "abcabc" from 0 this
            // yields 1 and 4, since pos jumps past each match.
            int startpoint = Math.Min(where.Length, startpos + maxlenght);
            int pos = startpos;
            // A pass counts toward maxcount even when the whole-word test drops its match.
            for (int i = 0; i < maxcount; ++i)
            {
                int idx = where.IndexOf(what, pos, startpoint - pos);
                if (idx < 0) break;
                if (!wholeword || IsWholeWord(what, where, idx)) indices.Add(idx);
                pos = idx + what.Length;
            }
        }
        else
        {
            int startpoint = Math.Max(-1, startpos - maxlenght);
            int pos = startpos;
            for (int i = 0; i < maxcount && pos >= 0; ++i)
            {
                int idx = where.LastIndexOf(what, pos, pos - startpoint);
                if (idx < 0) break;
                if (!wholeword || IsWholeWord(what, where, idx)) indices.Add(idx);
                pos = idx - 1;
            }
        }
        return indices.ToArray();
    }

    public static bool IsWholeWord(string what, string where, int idx)
    {
        // Neighbours that are letters or digits make the match part of a longer word.
        if (idx > 0 && Char.IsLetterOrDigit(where, idx - 1)) return false;
        if (idx + what.Length < where.Length && Char.IsLetterOrDigit(where, idx + what.Length)) return false;
        return true;
    }
}
