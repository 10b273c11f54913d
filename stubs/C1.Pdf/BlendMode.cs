// Stand-in for C1.Pdf's BlendMode enum: the blend modes a PDF graphics state can name.
namespace C1.Pdf
{
    public enum BlendMode
    {
        Normal,
        Multiply,
        Screen,
        Overlay,
        Darken,
        Lighten,
        ColorDodge,
        ColorBurn,
        HardLight,
        SoftLight,
        Difference,
        Exclusion
    }
}
