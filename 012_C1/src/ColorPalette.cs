/*
 * Gathers shared list and numeric constants and border and caption colors made by lightening or
 * darkening system colors.
 */
using System.Drawing;
using System.Windows.Forms;

internal class ColorPalette
{
	public const string ListSeparator = ",";
	public const int MaxValue = 32767;
	public const int DefaultIncrement = 1;

	/// <summary>
	/// These are computed once when the type initializes, so later system color changes are not
	/// picked up.
	/// </summary>
	public static Color LightBorder = ControlPaint.Light(SystemColors.WindowFrame, 0.30f);
	public static Color DarkBorder = ControlPaint.Dark(SystemColors.WindowFrame, 0.7f);
	public static Color LightestBorder = ControlPaint.Light(SystemColors.WindowFrame, 1.35f);

	public static Color LightActiveCaption = ControlPaint.Light(SystemColors.GradientActiveCaption);
	public static Color LightInactiveCaption = ControlPaint.Light(SystemColors.GradientInactiveCaption);

	public static Color MidLightBorder = ControlPaint.Light(SystemColors.WindowFrame, 0.5f);
}
