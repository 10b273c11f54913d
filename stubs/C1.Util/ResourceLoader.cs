// Stand-in for C1.Util's ResourceLoader (the shared utility library's resource helper): turns an
// image embedded in code as base64 text into an image; text that is not base64 gives no image.
using System;
using GrapeCity.Documents.Drawing;

namespace C1.Util
{
    public static class ResourceLoader
    {
        public static Image DecodeImage(string base64)
        {
            try
            {
                return new Image(Convert.FromBase64String(base64));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
