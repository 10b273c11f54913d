/*
 * Draws an image into a target rectangle using an ImageScaling mode. DrawScaledImage is the entry
 * point. Stretch and Tile go straight to GDI+. The three TileStretch modes go to TileStretch,
 * which cuts the image into a 3x3 grid of corners, edge stripes and centre. Scale and Clip size
 * the image, place it with AlignTo and clip to the rectangle when it overflows. The class holds no
 * state and draws only on the Graphics passed in.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using C1.Win.Themes.Shared;

internal static class ImagePainter
{
	/// <summary>
	/// Shifts innerRect by the size difference, assuming it starts at outerRect's location; LeftTop
	/// and any unlisted value leave it unmoved. Example: outer 100x80 and inner 40x20 give dx 60
	/// and dy 60, so CenterCenter offsets by (30, 30). A larger inner rectangle gives negative
	/// offsets, so the image hangs over outerRect's edges. Halving an odd difference rounds toward
	/// zero.
	/// </summary>
	private static Rectangle AlignTo(Rectangle outerRect, Rectangle innerRect,
		ImageAlignment alignment)
	{
		int dx = outerRect.Width - innerRect.Width;
		int dy = outerRect.Height - innerRect.Height;

		switch (alignment)
		{
			case ImageAlignment.RightTop: innerRect.Offset(dx, 0); break;
			case ImageAlignment.CenterTop: innerRect.Offset(dx / 2, 0); break;
			case ImageAlignment.LeftCenter: innerRect.Offset(0, dy / 2); break;
			case ImageAlignment.RightCenter: innerRect.Offset(dx, dy / 2); break;
			case ImageAlignment.CenterCenter: innerRect.Offset(dx / 2, dy / 2); break;
			case ImageAlignment.LeftBottom: innerRect.Offset(0, dy); break;
			case ImageAlignment.RightBottom: innerRect.Offset(dx, dy); break;
			case ImageAlignment.CenterBottom: innerRect.Offset(dx / 2, dy); break;
			default: break;
		}

		return innerRect;
	}

	/// <summary>
	/// Draws a nine-slice: corners are copied unscaled, edge stripes are stretched along one axis
	/// and the centre along both. On each axis the corner size is a third of the smaller of the
	/// image and rect, but at least 1 px. Example: a 30x30 image into a 100x60 rect gives 10x10
	/// corners, so the top stripe maps 10 source pixels onto 80 destination pixels.
	/// </summary>
	private static void TileStretch(Graphics g, Image image, Rectangle rect, ImageScaling scaling)
	{
		Size cornerSize = new Size(Math.Max(1, Math.Min(image.Width / 3, rect.Width / 3)),
			Math.Max(1, Math.Min(image.Height / 3, rect.Height / 3)));
		switch (scaling)
		{
			case ImageScaling.TileStretchHorizontal:
				// A zero corner height skips the corners and the top and bottom stripes. That
				// leaves full-height left and right edges and a centre stretched only in width.
				// The vertical mode mirrors this.
				cornerSize.Height = 0; 
				break;
			case ImageScaling.TileStretchVertical:
				cornerSize.Width = 0;
				break;
		}

		Rectangle destRect, srcRect;

		// Left-Top, Right-Top, Left-Bottom, Right-Bottom corners
		if (cornerSize.Height > 0 && cornerSize.Width > 0)
		{
			// Left-Top
			destRect = new Rectangle(rect.Location, cornerSize);
			srcRect = new Rectangle(Point.Empty, cornerSize);
			g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);

			// Right-Top
			destRect.X = rect.Right - cornerSize.Width;
			// Source corners come from the image's far edges, so each destination corner shows the
			// matching corner of the image.
			srcRect.X = image.Width - cornerSize.Width;
			g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);

			// Left-Bottom
			destRect = new Rectangle(new Point(rect.X, rect.Bottom - cornerSize.Height), cornerSize);
			srcRect = new Rectangle(new Point(0, image.Height - cornerSize.Height), cornerSize);
			g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);

			// Right-Bottom
			destRect.X = rect.Right - cornerSize.Width;
			srcRect.X = image.Width - cornerSize.Width;
			g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
		}

		// Top, Bottom stripes
		if (cornerSize.Height > 0)
		{
			// Top
			destRect = new Rectangle(rect.X + cornerSize.Width, rect.Y,
				rect.Width - 2 * cornerSize.Width, cornerSize.Height);
			srcRect = new Rectangle(cornerSize.Width, 0,
				image.Width - 2 * cornerSize.Width, cornerSize.Height);
			g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);

			// Bottom
			destRect.Y = rect.Bottom - cornerSize.Height;
			srcRect.Y = image.Height - cornerSize.Height;
			g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
		}

		// Left, Right stripes
		if (cornerSize.Width > 0)
		{
			// Left
			destRect = new Rectangle(rect.X, rect.Y + cornerSize.Height,
				cornerSize.Width, rect.Height - 2 * cornerSize.Height);
			srcRect = new Rectangle(0, cornerSize.Height,
				cornerSize.Width, image.Height - 2 * cornerSize.Height);
			g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);

			// Right
			destRect.X = rect.Right - cornerSize.Width;
			srcRect.X = image.Width - cornerSize.Width;
			g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
		}

		// Central rectangle
		destRect = new Rectangle(rect.X + cornerSize.Width, rect.Y + cornerSize.Height,
			rect.Width - 2 * cornerSize.Width, rect.Height - 2 * cornerSize.Height);
		// When one corner axis is zero, this rectangle spans the whole image and the whole rect on
		// that axis.
		srcRect = new Rectangle(cornerSize.Width, cornerSize.Height,
			image.Width - 2 * cornerSize.Width, image.Height - 2 * cornerSize.Height);
		g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
	}

	internal static void DrawScaledImage(Graphics g, Image image, Rectangle rect, ImageScaling scaling,
		ImageAlignment alignment)
	{
		// Both factors stay 1 unless Scale overwrites them, so Clip draws the image at its natural
		// size.
		float xscale, yscale;
		xscale = yscale = 1f;
		switch (scaling)
		{
			case ImageScaling.Stretch:
				g.DrawImage(image, rect);
				break;
			case ImageScaling.TileStretch:
			case ImageScaling.TileStretchHorizontal:
			case ImageScaling.TileStretchVertical:
				TileStretch(g, image, rect, scaling);
				break;
			case ImageScaling.Tile:
				// The translation puts the texture origin at rect's top-left, so the tiling starts
				// at the rectangle's corner rather than at the surface origin.
				using (TextureBrush brush = new TextureBrush(image, WrapMode.Tile))
				{
					brush.TranslateTransform(rect.X, rect.Y);
					g.FillRectangle(brush, rect);
				}
				break;
			
			case ImageScaling.Scale:
				Size imageSize = image.Size;
				// A single factor keeps the aspect ratio. Example: a 200x100 image in a 100x100
				// rect gives min(0.5, 1) = 0.5 and a 100x50 result. A zero-size image leaves the
				// factor at 1.
				if (imageSize.Width > 0 && imageSize.Height > 0)
				    xscale = yscale = Math.Min((float)rect.Width / (float)imageSize.Width, 
                        (float)rect.Height / (float)imageSize.Height);
				goto case ImageScaling.Clip;
			case ImageScaling.Clip:
				Rectangle destRect = rect;
				// Adding 0.5 before truncating rounds the scaled size to the nearest pixel.
				destRect.Width = (int)(image.Width * xscale + 0.5f);
				destRect.Height = (int)(image.Height * yscale + 0.5f);
				destRect = AlignTo(rect, destRect, alignment);

				// An image that fits is drawn directly; one that overflows rect is drawn with the
				// clip narrowed to rect.
				if (rect.Contains(destRect))
					g.DrawImage(image, destRect);
				else
				{
					Bitmap bitmap = null;
					// A metafile is turned into a Bitmap first. The using block disposes that
					// bitmap afterwards and does nothing while bitmap is still null.
					if (image is Metafile)
						image = bitmap = new Bitmap(image);
					using (bitmap)
					using (Region clip = g.Clip)
					{
						g.IntersectClip(rect);
						g.DrawImage(image, destRect);
						// g.Clip returned a copy of the old clip region; putting it back undoes
						// IntersectClip, and the using block then disposes the copy.
						g.Clip = clip;
					}
				}
				break;
			// Any other scaling value draws nothing.
			default:
				break;
		}
	}
}
