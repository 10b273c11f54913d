using System;
using System.Drawing;
using C1.Framework;
using C1.Win.DataFilter;

/// <summary>
/// Scales logical pixels (96 per inch) to the screen's.
/// </summary>
internal static class DpiScaler
{
    static int _dpi;

    static int Dpi
    {
        get
        {
            if (_dpi == 0)
                using (var g = Graphics.FromHwnd(IntPtr.Zero))
                    _dpi = (int)g.DpiX;
            return _dpi;
        }
    }

    public static int Scale(int value) => (int)Math.Round(value * Dpi / 96.0);

    public static Size Scale(Size value) => new Size(Scale(value.Width), Scale(value.Height));
}

/// <summary>
/// Sizes of the glyphs drawn by GlyphCache.
/// </summary>
internal static class Libs
{
    public static int GetSize(int value) => DpiScaler.Scale(value);

    public static Size GetSize(Size value) => DpiScaler.Scale(value);
}

/// <summary>
/// The side of the expand/collapse glyph of each size.
/// </summary>
internal static class GlyphFactory
{
    public static int GetGlyphValues(GlyphSize size) => size == GlyphSize.Large ? 21 : size == GlyphSize.Medium ? 15 : 9;
}

/// <summary>
/// The side of the button holding an expand/collapse glyph.
/// </summary>
internal static class GlyphSizeConverter
{
    public static int ToPixels(GlyphSize size) => GlyphFactory.GetGlyphValues(size) + 6;
}

internal static class TypeHelper
{
    /// <summary>
    /// The type a nullable type wraps, else the type itself.
    /// </summary>
    public static Type GetUnderlyingType(Type type) => Nullable.GetUnderlyingType(type) ?? type;
}

/// <summary>
/// The borderless text box of the editor elements.
/// </summary>
internal class EditorTextBox : TextBoxElement.TextBoxWithTabHandling
{
    public EditorTextBox()
    {
        BorderStyle = System.Windows.Forms.BorderStyle.None;
    }
}
