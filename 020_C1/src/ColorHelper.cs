using System.Drawing;

internal static class ColorHelper
{
    public static Color GetColor(uint color)
    {
        // The cast keeps the bit pattern, so 0xFF0000FF becomes a negative int and yields opaque
        // blue.
        return Color.FromArgb((int)color);
    }

    public static bool IsZeroArgb(Color a)
    {
        return a.A == 0 && a.R == 0 && a.G == 0 && a.B == 0;
    }

    public static bool IsEmptyOrTransparent(Color a)
    {
        return ColorHelper.IsZeroArgb(a) || a == Color.Transparent;
    }
    public static Color ParseArgb(string a)
    {
        int[] rvalue = new int[4];
        bool empty = true; // no parsed numbers
        if (!string.IsNullOrEmpty(a))
        {
            string[] components = a.Split(new char[] { ',' });
            if (components.Length >= 3 && components.Length <= 4)
            {
                // three components carry no alpha, so treat them as opaque
                if (components.Length == 3)
                    rvalue[0] = 255;
                // fill components from right to left...
                int i = 3;
                for (int j = components.Length - 1; j >= 0; --j)
                {
                    int val = 0;
                    if (int.TryParse(components[j].Trim(), out val))
                    {
                        rvalue[i] = val;
                        empty = false; // got number
                    }

                    // at next iteration fill item to the left
                    --i;
                }
            }
        }
        // Components fill from the right, so three values set R, G, B with A at 255: "255,0,0"
        // gives A=255, R=255, G=0, B=0, an opaque red. A part that fails to parse stays 0.
        // Color.FromArgb throws if any value is outside 0..255.
        return empty ? Color.Empty : Color.FromArgb(rvalue[0], rvalue[1], rvalue[2], rvalue[3]);
    }
}
