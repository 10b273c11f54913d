/*
 * Loads PNG images embedded in the executing assembly, matched by the end of their resource name,
 * and builds single-colour versions of them. Tinted images are cached by name and colour text, and
 * plain ones by name through LoadCachedImage; every cached image belongs to the cache and is
 * disposed with it. LoadEmbeddedImage is static and returns an uncached image that the caller
 * owns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

internal class ImageCache : IDisposable
{
    private Dictionary<string, Image> images;

    public ImageCache()
    {
        images = new Dictionary<string, Image>();
    }

    public Image GetTintedImage(string name, Color color)
    {
        // Named colours are keyed by name and others by their channel values, so Color.Red and the
        // same colour built with FromArgb get separate entries.
        var colorKey = FormatColor(color);
        var key = string.Format("{0}_{1}", name, colorKey);
        if (images.ContainsKey(key))
        {
            return images[key];
        }

        // Pixels are read as 32-bit ARGB; each nonzero pixel is inverted and shifted left 8 bits,
        // and only its top byte is kept as alpha, with the colour's RGB below it. Opaque black
        // 0xFF000000 inverts to 0x00FFFFFF, shifts to 0xFFFFFF00 and ends fully opaque, while
        // opaque white ends at alpha 0. For nonzero pixels the new alpha is 255 minus the source
        // red.
        var image = LoadEmbeddedImage(name + ".png");
        int[] pixels = GetInvertedPixels(image, image.Width, image.Height);
        int rgb = color.ToArgb() & 0xffffff;

        var result = CreateTintedImage(pixels, rgb, image.Size);

        images.Add(key, result);
        return result;
    }

    public static Image LoadEmbeddedImage(string name)
    {
        var assembly = Assembly.GetExecutingAssembly();
        // Picks the first manifest resource whose name ends with '.' plus the given name, ignoring
        // case.
        string resourceName = FindResourceName(name);
        Image image;
        using (Stream stream = assembly.GetManifestResourceStream(resourceName))
        {
            image = Image.FromStream(stream);
        }

        return image;
    }

    public Image LoadCachedImage(string name)
    {
        var assembly = Assembly.GetExecutingAssembly();
        string resourceName = FindResourceName(name);
        Image image;
        using (Stream stream = assembly.GetManifestResourceStream(resourceName))
        {
            image = Image.FromStream(stream);
        }

        // The first image stored under a name is kept, and later calls return that same instance.
        string key = name;
        if (images.ContainsKey(key))
        {
            return images[key];
        }

        images.Add(key, image);
        return image;
    }

    private static int[] GetInvertedPixels(Image image, int width, int height)
    {
        int size = width * height;
        int[] array = new int[size];
        Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            graphics.DrawImage(image, 0, 0, width, height);
        }

        BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        Marshal.Copy(bd.Scan0, array, 0, size);
        bitmap.UnlockBits(bd);
        bitmap.Dispose();
        for (int i = 0; i < size; i++)
        {
            // Zero pixels, which are fully transparent black, stay zero and so stay transparent in
            // the tint.
            array[i] = ((array[i] == 0) ? array[i] : (~array[i] << 8));
        }

        return array;
    }

    private static Image CreateTintedImage(int[] pixels, int rgb, Size size)
    {
        int num = size.Width * size.Height;
        for (int i = 0; i < num; i++)
        {
            pixels[i] = ((pixels[i] & -16777216) | rgb);
        }

        var image = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
        var bits = image.LockBits(new Rectangle(0, 0, size.Width, size.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        Marshal.Copy(pixels, 0, bits.Scan0, num);
        image.UnlockBits(bits);
        return image;
    }

    private static string FindResourceName(string name)
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        name = "." + name;
        string[] manifestResourceNames = assembly.GetManifestResourceNames();
        string text = string.Empty;
        for (int i = 0; i < manifestResourceNames.Length; i++)
        {
            text = manifestResourceNames[i];
            if (text.EndsWith(name, StringComparison.OrdinalIgnoreCase))
            {
                return text;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Cuts a horizontal strip into frames.Length frames of equal integer width; a 100-pixel strip
    /// cut into 3 frames gives 33-pixel frames and leaves the last column out.
    /// </summary>
    private void SplitImage(Image strip, Image[] frames)
    {
        if (strip != null)
        {
            Bitmap bitmap = null;
            int num = frames.Length;
            int num2 = strip.Height;
            int num3 = strip.Width / num;
            for (int i = 0; i < num; i++)
            {
                bitmap = new Bitmap(num3, num2, PixelFormat.Format24bppRgb);
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.DrawImage(strip, new Rectangle(0, 0, num3, num2), i * num3, 0, num3, num2, GraphicsUnit.Pixel);
                graphics.Dispose();
                frames[i] = bitmap;
            }
        }
    }

    private static string FormatColor(Color color, string fallback = "")
    {
        if (string.IsNullOrEmpty(fallback))
        {
            fallback = string.Empty;
        }

        // An empty colour gives the fallback, which defaults to an empty string.
        if (color.IsEmpty)
        {
            return fallback;
        }

        if (color.IsNamedColor)
        {
            return color.Name;
        }

        if (color.A == 255)
        {
            return string.Format("{0}; {1}; {2}", color.R, color.G, color.B);
        }

        return string.Format("{0}; {1}; {2}; {3}", color.A, color.R, color.G, color.B);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (images != null)
            {
                foreach (KeyValuePair<string, Image> current in images)
                {
                    // Every image handed out from the cache is disposed here, so none may be used
                    // afterwards.
                    current.Value.Dispose();
                }

                images.Clear();
            }

            images = null;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
