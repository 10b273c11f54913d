/*
 * Loads icons embedded in the executing assembly and makes single-colour tinted copies of them,
 * caching each result per instance under a key built from the source and the tint colour. Tinting
 * turns each source pixel into an alpha value and fills every pixel with the tint's RGB, so dark
 * parts of an icon become opaque and light parts transparent.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;

internal class ImageCache
{
    /// <summary>
    /// Nothing is removed; images stay for the life of the instance.
    /// </summary>
    Dictionary<string, Image> cache;

    #region Initialization

    public ImageCache()
    {
        this.cache = new Dictionary<string, Image>();
    }

    public Image GetTintedImageByName(string name, Color color)
    {
        string colorName = GetColorString(color, "");
        string cacheKey = string.Format("{0}_{1}", name, colorName);

        if (cache.ContainsKey(cacheKey))
            return cache[cacheKey];

        Image src = LoadEmbeddedImage(name + ".png");

        int[] pixel = GetPixel(src, src.Width, src.Height);
        // The tint's alpha is dropped; Color.FromArgb(128, 255, 0, 0) gives 0xFF0000.
        int color_value = color.ToArgb() & 0x0FFFFFF;

        Image tmp = GetImage(pixel, color_value, src.Size);

        cache.Add(cacheKey, tmp);

        return tmp;
    }

    public Image GetTintedImage(Image src, Color color)
    {
        string colorName = GetColorString(color, "");
        string cacheKey = string.Format("{0}_{1}", src.GetHashCode().ToString(), colorName);

        if (cache.ContainsKey(cacheKey))
            return cache[cacheKey];
        int[] pixel = GetPixel(src, src.Width, src.Height);
        int color_value = color.ToArgb() & 0x0FFFFFF;
        Image tmp = GetImage(pixel, color_value, src.Size);

        cache.Add(cacheKey, tmp);

        return tmp;
    }

    #endregion

    #region Helper methods

    /// <summary>
    /// Draws the image into a 32bpp premultiplied ARGB bitmap of the given size and copies its
    /// pixels out as ints.
    /// </summary>
    static int[] GetPixel(Image src, int width, int height)
    {
        int size = width * height;
        int[] pixel = new int[size];

        Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppPArgb);

        using (Graphics g = Graphics.FromImage(bitmap))
        {
            g.DrawImage(src, 0, 0, width, height);
        }

        BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height),
                                                ImageLockMode.ReadOnly,
                                                PixelFormat.Format32bppPArgb);

        Marshal.Copy(bitmapData.Scan0, pixel, 0, size);
        bitmap.UnlockBits(bitmapData);
        bitmap.Dispose();

        for (int i = 0; i < size; i++)
        {
            // Fully transparent pixels stay 0; any other pixel is inverted and shifted left 8
            // bits, so its inverted blue byte becomes the alpha byte. Opaque black 0xFF000000
            // becomes 0xFFFFFF00 (alpha FF) and opaque white 0xFFFFFFFF becomes 0 (alpha 0).
            pixel[i] = pixel[i] == 0 ? pixel[i] : (~pixel[i]) << 8;
        }
        
        return pixel;
    }

    static Image GetImage(int[] pixel, int colorValue, Size size)
    {
        int length = size.Width * size.Height;
        for (int i = 0; i < length; i++)
        {
            // Works in place on the buffer: keeps only the alpha byte and ORs in the tint's RGB,
            // since & binds tighter than |.
            pixel[i] = pixel[i] & unchecked((int)0x0FF000000) | colorValue;
        }

        Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppPArgb);
        
        BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, size.Width, size.Height),
                                                    ImageLockMode.WriteOnly,
                                                    PixelFormat.Format32bppPArgb);

        Marshal.Copy(pixel, 0, bitmapData.Scan0, length);

        bitmap.UnlockBits(bitmapData);

        return bitmap;

    }

    /// <summary>
    /// Returns the first manifest resource name ending with "." plus the name, ignoring case, or an
    /// empty string when none matches; the leading dot keeps "Expand.png" from matching a resource
    /// ending in "FullExpand.png".
    /// </summary>
    static string GetKeyName(string name)
    {
        Assembly assembly = Assembly.GetExecutingAssembly();

        name = "." + name;

        string[] names = assembly.GetManifestResourceNames();
        string keyName = string.Empty;
        for (int i = 0; i < names.Length; i++)
        {
            keyName = names[i];
            if (keyName.EndsWith(name, StringComparison.OrdinalIgnoreCase))
                return keyName;
        }
        return string.Empty;
    }

    public static Image LoadEmbeddedImage(string name)
    {
        // The name is resolved by suffix first, so callers pass only the tail of the resource
        // name.
        string path = GetKeyName(name);

        Image img;

        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path))
        {
            img = Image.FromStream(stream);
        }

        return img;
    }

    private void CreateImageList(Image src, Image[] imgs)
    {
        if (src != null)
        {
            Bitmap bitmap = null;
            int count = imgs.Length;
            int height = src.Height;
            int width = src.Width / count;

            for (int i = 0; i < count; i++)
            {
                bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                Graphics g = Graphics.FromImage(bitmap);
                g.DrawImage(src, new Rectangle(0, 0, width, height), i * width, 0, width, height, GraphicsUnit.Pixel);
                g.Dispose();
                imgs[i] = bitmap;
            }
        }
    }

    /// <summary>
    /// Named colours give their name, opaque colours "R; G; B" and others "A; R; G; B", so
    /// FromArgb(128, 10, 20, 30) gives "128; 10; 20; 30"; an empty colour gives emptyValue, with
    /// null turned into an empty string.
    /// </summary>
    static string GetColorString(Color color, string emptyValue)
    {
        if (string.IsNullOrEmpty(emptyValue))
            emptyValue = string.Empty;

        if (color.IsEmpty)
            return emptyValue;

        if (color.IsNamedColor)
            return color.Name;

        if (color.A == 255)
            return string.Format("{0}; {1}; {2}", color.R, color.G, color.B);

        return string.Format("{0}; {1}; {2}; {3}",
            color.A, color.R, color.G, color.B);
    }
    #endregion
}
