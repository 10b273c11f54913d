using System.Drawing;
using C1.Framework;

/// <summary>
/// One look of the fallback palette: background, border and text colours, corner radius, border width, and the
/// looks of the normal, hot, pressed and disabled states where it has them.
/// </summary>
internal class ThemeStyle
{
	public ThemeStyle(BackgroundBrushProvider background, Color borderColor, Color foreColor, int corners, int border,
		ThemeStyle normal = null, ThemeStyle hot = null, ThemeStyle pressed = null, ThemeStyle disabled = null)
	{
		Background = background;
		BorderColor = borderColor;
		ForeColor = foreColor;
		Border = border;
		Corners = corners;
		Normal = normal;
		Hot = hot;
		Pressed = pressed;
		Disabled = disabled;
	}

	public BackgroundBrushProvider Background { get; }
	public Color BorderColor { get; }
	public Color ForeColor { get; }
	public int Border { get; }
	public int Corners { get; }
	public ThemeStyle Normal { get; }
	public ThemeStyle Hot { get; }
	public ThemeStyle Pressed { get; }
	public ThemeStyle Disabled { get; }
}
