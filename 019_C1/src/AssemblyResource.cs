using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

/// <summary>
/// Images embedded in an assembly, found by file name.
/// </summary>
internal static class AssemblyResource
{
    /// <summary>
    /// The image embedded under the given file name (e.g. "Star-1.png"); null when there is none.
    /// </summary>
    public static Image GetResourceImage(string name, Assembly assembly)
    {
        string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n == name || n.EndsWith("." + name));
        if (resource == null)
            return null;
        using (Stream stream = assembly.GetManifestResourceStream(resource))
        using (Image image = Image.FromStream(stream))
            return new Bitmap(image);
    }
}
