// Stand-in for C1.Win.Util.BinarySerializer: images to and from base64 text (PNG bytes). Written from its
// callers (019).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace C1.Win.Util
{
    public static class BinarySerializer
    {
        public static string ImageToBase64String(Image image)
        {
            if (image == null) return null;
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>The image the text holds; null for empty text.</summary>
        public static Image ImageFromBase64String(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            using (var ms = new MemoryStream(Convert.FromBase64String(text)))
                return new Bitmap(Image.FromStream(ms));
        }
    }
}
