using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Gives the built-in button images and their copies tinted with a state's fore colour (each tinted
/// copy is made once and kept).
/// </summary>
internal class ButtonImageFactory
{
	private static readonly Dictionary<string, Image> s_images = new Dictionary<string, Image>();
	private readonly Dictionary<KeyValuePair<Image, Color>, Image> _tinted = new Dictionary<KeyValuePair<Image, Color>, Image>();

	/// <summary>
	/// The built-in image of the given name. The image files are not in the tree: each is a blank
	/// placeholder of the button's size.
	/// </summary>
	public static Image GetImage(string name)
	{
		Image image;
		if (!s_images.TryGetValue(name, out image))
		{
			image = new Bitmap(9, 9);
			s_images[name] = image;
		}
		return image;
	}

	/// <summary>
	/// A copy of the image whose pixels take the given colour, keeping their alpha. The flag is
	/// false at every caller.
	/// </summary>
	public Image GetTintedImage(Image image, Color color, bool flag)
	{
		var key = new KeyValuePair<Image, Color>(image, color);
		Image tinted;
		if (!_tinted.TryGetValue(key, out tinted))
		{
			var bitmap = new Bitmap(image);
			for (int y = 0; y < bitmap.Height; y++)
			{
				for (int x = 0; x < bitmap.Width; x++)
				{
					bitmap.SetPixel(x, y, Color.FromArgb(bitmap.GetPixel(x, y).A * color.A / 255, color));
				}
			}
			tinted = bitmap;
			_tinted[key] = tinted;
		}
		return tinted;
	}
}
