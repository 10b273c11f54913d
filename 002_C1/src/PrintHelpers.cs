/*
 * Small shared helpers: forcing a color opaque, testing whether an object has any property the
 * designer would serialize, and comparing byte arrays by content.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

internal static partial class PrintHelpers
{
    internal static System.Drawing.Color EnsureOpaque(System.Drawing.Color color)
    {
        // Example: a color with alpha 128 keeps its red, green and blue and gets alpha 255.
        if (color.A < 255)
            color = System.Drawing.Color.FromArgb(0xff, color);
        return color;
    }

    // Determines if object or sub object has been modified
    internal static bool HasSerializableProperties(object value)
    {
        // Returns true at the first property that is not hidden from serialization and reports a
        // value to serialize, and false if there is none.
        foreach (System.ComponentModel.PropertyDescriptor d in System.ComponentModel.TypeDescriptor.GetProperties(value))
        {
            if (d.SerializationVisibility != System.ComponentModel.DesignerSerializationVisibility.Hidden
                && d.ShouldSerializeValue(value))
                return true;
        }
        return false;
    }

    internal static bool SameBytes(byte[] first, byte[] second)
    {
        // Both arrays must be non-null, and a length mismatch returns false at once. Example: for
        // 19 bytes, the unrolled loop checks bytes 0 to 15 in two blocks of eight, and the tail
        // loop checks 16 to 18.
        if (first.Length != second.Length)
            return false;
        int i = 0;
        for (; i <= first.Length - 8; i += 8)
        {
            if ((first[i + 0] != second[i + 0])
                || (first[i + 1] != second[i + 1])
                || (first[i + 2] != second[i + 2])
                || (first[i + 3] != second[i + 3])
                || (first[i + 4] != second[i + 4])
                || (first[i + 5] != second[i + 5])
                || (first[i + 6] != second[i + 6])
                || (first[i + 7] != second[i + 7]))
                return false;
        }
        for (; i < first.Length; i++)
        {
            if (first[i] != second[i])
                return false;
        }
        return true;
    }
}
