/// <summary>
/// Enumerations for the color palettes, the editable color components and the text formats a color
/// picker uses.
/// </summary>
internal enum ColorPalette
{
	Standard = 0,
	Web = 1,
	Custom = 2,
}

internal enum ColorComponent
{
	Hue = 0,
	Saturation = 1,
	Brightness = 2,
	Red = 3,
	Green = 4,
	Blue = 5,
}

namespace C1.Win.Input.Pickers.ColorPicker
{
	public enum ColorFormatType
	{
		Default = 0,
		Name = 1,
		RGB = 2,
		ARGB = 3,
		Hex = 4,
	}
}
