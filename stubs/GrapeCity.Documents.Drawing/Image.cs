// Stand-in for GrapeCity.Documents.Drawing.Image (the imaging library's image): holds the image's
// encoded bytes (PNG, JPEG ...) for whoever draws it.
namespace GrapeCity.Documents.Drawing
{
    public class Image
    {
        readonly byte[] data;

        public Image(byte[] data)
        {
            this.data = data;
        }
    }
}
