/*
 * Holds static drawing helpers for the rest of the code. DpiScaling reads the display DPI once, in
 * its static constructor, and converts unscaled pixel values (ints, sizes and thicknesses) into
 * screen pixels using that fixed, process-wide factor. Two converters split a ContentAlignment
 * into its vertical or horizontal Alignment. AddStyleSpacing grows a size by a style's padding,
 * margins and border, and BlendColors mixes two colors channel by channel.
 */
using System;
using System.Drawing;
using C1.Framework;
using C1.Util.Win;

internal static class DrawingHelpers
{
  public static class DpiScaling
  {
    private static float _dpiScale;
    static DpiScaling()
    {
      // Holds 1 until the device query below finishes.
      _dpiScale = 1f;
      var win32DC = Win32.CreateIC("DISPLAY", IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
      var deviceCaps1 = Win32.GetDeviceCaps(win32DC, (int)DeviceCap.LOGPIXELSX);
      var deviceCaps2 = Win32.GetDeviceCaps(win32DC, (int)DeviceCap.LOGPIXELSY);
      Win32.DeleteDC(win32DC);
      // Averages the horizontal and vertical DPI against 96. At 96 by 96 this gives 192/192 = 1,
      // and at 144 by 144 it gives 288/192 = 1.5.
      DpiScale = (deviceCaps1 + deviceCaps2) / 192f;
    }

    public static float DpiScale
    {
      get
      {
        return _dpiScale;
      }
      private set
      {
        _dpiScale = value;
      }
    }
    internal static int ScaleInt(int value)
    {
      // Adds plus or minus 0.4995 before truncating, so results round to the nearest integer with
      // exact halves going toward zero. At scale 1.25, 3 gives 4 and -3 gives -4, while 0 stays 0.
      return (int)(DpiScale * value + (value > 0 ? 0.4995f : -0.4995f));
    }
    internal static int ScaleFloat(float value)
    {
      // Uses the same rounding as ScaleInt but accepts a float, and still returns an int.
      return (int)(DpiScale * value + (value > 0f ? 0.4995f : -0.4995f));
    }
    internal static Size CreateScaledSize(int width, int height)
    {
      return new Size(ScaleInt(width), ScaleInt(height));
    }
    internal static Size ScaleSize(Size size)
    {
      return CreateScaledSize(size.Width, size.Height);
    }
    internal static Thickness CreateScaledThickness(int left, int top, int right, int bottom)
    {
      return new Thickness(ScaleInt(left), ScaleInt(top), ScaleInt(right), ScaleInt(bottom));
    }
    internal static Thickness ScaleThickness(Thickness thickness)
    {
      return CreateScaledThickness(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
    }
    internal static Size CreateScaledSquareSize(int size)
    {
      return CreateScaledSize(size, size);
    }
  }

  public static C1.Framework.Alignment ToVerticalAlignment(ContentAlignment alignment)
  {
    // The top row maps to Near, the middle row to Center and the bottom row to Far. Any other
    // value falls back to Near.
    switch (alignment)
    {
      case ContentAlignment.TopLeft:
      case ContentAlignment.TopCenter:
      case ContentAlignment.TopRight:
        return C1.Framework.Alignment.Near;

      case ContentAlignment.MiddleLeft:
      case ContentAlignment.MiddleCenter:
      case ContentAlignment.MiddleRight:
        return C1.Framework.Alignment.Center;

      case ContentAlignment.BottomLeft:
      case ContentAlignment.BottomCenter:
      case ContentAlignment.BottomRight:
        return C1.Framework.Alignment.Far;

      default:
        return C1.Framework.Alignment.Near;
    }
  }


  public static C1.Framework.Alignment ToHorizontalAlignment(ContentAlignment alignment)
  {
    // The left column maps to Near, the center column to Center and the right column to Far. Any
    // other value falls back to Near.
    switch (alignment)
    {
      case ContentAlignment.TopLeft:
      case ContentAlignment.MiddleLeft:
      case ContentAlignment.BottomLeft:
        return C1.Framework.Alignment.Near;
      case ContentAlignment.TopCenter:
      case ContentAlignment.MiddleCenter:
      case ContentAlignment.BottomCenter:
        return C1.Framework.Alignment.Center;
      case ContentAlignment.TopRight:
      case ContentAlignment.MiddleRight:
      case ContentAlignment.BottomRight:
        return C1.Framework.Alignment.Far;
      default:
        return C1.Framework.Alignment.Near;
    }
  }

  public static Size AddStyleSpacing(this Size size, C1.Framework.Style style)
  {
    var result = size;
    // A null style returns the size unchanged. Because Size is a struct, the caller's value is
    // never modified.
    if (style != null)
    {
      result.Width += (style.Padding.Width + style.Margins.Width + style.Border.Width);
      result.Height += (style.Padding.Height + style.Margins.Height + style.Border.Height);
    }
    return result;
  }

  public static Color BlendColors(Color first, Color second, float amount = 0.5f)
  {
    // Only two fully transparent inputs give Transparent. In every other case alpha is ignored and
    // the result is opaque.
    if (first.A == 0 && second.A == 0)
      return Color.Transparent;

    // An amount of 0 keeps first and 1 gives second. Each product is truncated separately, so red
    // 200 and 100 at 0.5 give 100 + 50 = 150.
    var r = (int)(first.R * (1 - amount)) + (int)(second.R * amount);
    var g = (int)(first.G * (1 - amount)) + (int)(second.G * amount);
    var blue = (int)(first.B * (1 - amount)) + (int)(second.B * amount);
    return Color.FromArgb(255, r, g, blue);
  }


}
