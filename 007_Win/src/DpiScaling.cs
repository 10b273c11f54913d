/*
 * Measures the display DPI once and scales pixel values by it, rounding to whole pixels.
 */
using System;
using System.Drawing;

internal static class DpiScaling
{
	private static readonly float _dpiFactor;

	static DpiScaling()
	{
		_dpiFactor = 1f;
		IntPtr hdc = C1.Util.Win.Win32.CreateIC("DISPLAY", IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
		int dpiX = C1.Util.Win.Win32.GetDeviceCaps(hdc, (int)C1.Util.Win.DeviceCap.LOGPIXELSX);
		int dpiY = C1.Util.Win.Win32.GetDeviceCaps(hdc, (int)C1.Util.Win.DeviceCap.LOGPIXELSY);
		C1.Util.Win.Win32.DeleteDC(hdc);
		// This is the average of the horizontal and vertical DPI over 96. Example: 144 and 144
		// give 288 / 192 = 1.5.
		_dpiFactor = (float)(dpiX + dpiY) / 192f;
	}

	/// <summary>
	/// Adds 0.4995 away from zero and then truncates, so exact halves round toward zero. Example:
	/// at 1.5, a value of 10 gives 15, while 3 gives 4.5 + 0.4995, which truncates to 4.
	/// </summary>
	public static int ScaleToDpi(int px)
	{
		return (int)(_dpiFactor * (float)px + ((px > 0) ? 0.4995f : (-0.4995f)));
	}

	public static Size ScaleSize(Size size)
	{
		return new Size(ScaleToDpi(size.Width), ScaleToDpi(size.Height));
	}
}
