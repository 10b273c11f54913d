using System.Windows.Forms;
using C1.Framework;

/// <summary>
/// Reads the values of a style that a theme holds under a path (path\BackColor, path\Font ...);
/// values the theme doesn't hold stay as they are.
/// </summary>
internal static class ThemeStyleLoader
{
    internal static void LoadStyle(ThemeReader key, Style style, string path)
    {
        string p = path.TrimEnd('\\') + "\\";
        if (key.HasValue(p + "BackColor")) style.BackColor = key.GetColor(p + "BackColor");
        if (key.HasValue(p + "BackColor2")) style.BackColor2 = key.GetColor(p + "BackColor2");
        if (key.HasValue(p + "ForeColor")) style.ForeColor = key.GetColor(p + "ForeColor");
        if (key.HasValue(p + "BorderColor")) style.BorderColor = key.GetColor(p + "BorderColor");
        if (key.HasValue(p + "Font")) style.Font = key.GetFont(p + "Font");
        if (key.HasValue(p + "GradientMode")) style.GradientMode = key.GetEnum(p + "GradientMode", style.GradientMode);
        if (key.HasValue(p + "Border")) style.Border = ToThickness(key.GetThickness(p + "Border"));
        if (key.HasValue(p + "Padding")) style.Padding = ToThickness(key.GetThickness(p + "Padding"));
    }

    /// <summary>Reads the hot (mouse-over) state of the style.</summary>
    internal static void LoadHotStyle(ThemeReader key, Style style, string path)
    {
        LoadStyle(key, style.Hot, path);
    }

    static Thickness ToThickness(Padding p)
    {
        return new Thickness(p.Left, p.Top, p.Right, p.Bottom);
    }
}
