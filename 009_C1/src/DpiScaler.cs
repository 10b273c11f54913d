/*
 * Scales pixel measurements to the display's DPI. The static constructor reads the screen's
 * logical pixels per inch once, and each helper multiplies by that factor and rounds to a whole
 * pixel.
 */
using System;
using System.Drawing;
using C1.Framework;
using C1.Util.Win;

internal static class DpiScaler
{
    private const int LogPixelsX = 88;
    private const int LogPixelsY = 90;

    private static float _densityScaleFactor = 1;

    static DpiScaler()
    {
        IntPtr dc = Win32.CreateIC("DISPLAY", IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        int hor = Win32.GetDeviceCaps(dc, LogPixelsX);
        int ver = Win32.GetDeviceCaps(dc, LogPixelsY);
        Win32.DeleteDC(dc);
        // Averages both axes and divides by 96 dpi, so 120 and 120 give 240 / 192 = 1.25; the
        // field's initial 1 holds only until this runs.
        PixelScale = (hor + ver) / (2 * 96f);
    }

    public static float PixelScale
    {
        get { return _densityScaleFactor; }

        private set { _densityScaleFactor = value; }
    }

    internal static int ScaleInt(int value)
    {
        // Adds just under one half in the direction of the value's sign, and the cast truncates
        // toward zero, so results round away from zero: 3 at 1.25 gives 3.75 + 0.4995 = 4, -3
        // gives -4, and 0 stays 0.
        return (int)(PixelScale * value + (value > 0 ? 0.4995f : -0.4995f));
    }

    /// <summary>
    /// Same rounding as ScaleInt, but the input may be fractional while the result is still an int.
    /// </summary>
    internal static int ScaleFloat(float value)
    {
        return (int)(PixelScale * value + (value > 0 ? 0.4995f : -0.4995f));
    }

    internal static Size CreateScaledSize(int width, int height)
    {
        return new Size(ScaleInt(width), ScaleInt(height));
    }

    internal static Size ScaleSize(Size value)
    {
        return CreateScaledSize(value.Width, value.Height);
    }

    internal static Thickness CreateScaledThickness(int left, int top, int right, int bottom)
    {
        return new Thickness(ScaleInt(left), ScaleInt(top), ScaleInt(right), ScaleInt(bottom));
    }

    internal static Thickness ScaleThickness(Thickness value)
    {
        return CreateScaledThickness(value.Left, value.Top, value.Right, value.Bottom);
    }

    internal static Size CreateScaledSquareSize(int value)
    {
        return CreateScaledSize(value, value);
    }
}
