/*
 * Wraps an image as a C1BitmapIcon with the image's size and the given key.
 */
using System.Drawing;
using C1.Framework;

internal static class ImageExtensions
{
    internal static C1BitmapIcon ToBitmapIcon(this Image image, string key = "") =>
        new C1BitmapIcon() { Size = image.Size, Key = key, Source = image };
}
