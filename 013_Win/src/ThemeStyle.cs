using System.Drawing;
using C1.Framework;

/// <summary>
/// One look of the fallback palette: background, border and text colours, corner radius, border width, and the
/// looks of the normal, hot, pressed and disabled states where it has them. Nothing in the project reads a look
/// back, so it keeps none of them.
/// </summary>
internal class ThemeStyle
{
	public ThemeStyle(BackgroundBrushProvider background, Color borderColor, Color foreColor, int corners, int border,
		ThemeStyle normal = null, ThemeStyle hot = null, ThemeStyle pressed = null, ThemeStyle disabled = null)
	{
	}
}
