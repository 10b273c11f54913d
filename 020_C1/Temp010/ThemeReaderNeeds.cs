// TEMP until 010 builds: 010's ThemeReader.cs (compiled into this part for now) needs these two
// names, which 010 itself does not define yet; drop this file when 020 references 010's project.
using System;

internal static class ThemeDefaults
{
    internal static readonly Version Min = new Version(1, 0);
}

internal abstract class ThemeBrush
{
    internal static bool TryParse(string text, out ThemeBrush brush)
    {
        brush = null;
        return false;
    }
}
