/*
 * Holds the product version as string constants, both split into parts and whole.
 */
using System.Drawing.Drawing2D;
using System.Reflection.Emit;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;

internal static class ProductVersions
{
private const string BuildSuffix = ".20242.693";
private const string MajorVersion = "8.0";
/// <summary>
/// Repeats the literals of the private parts, so an edit must change all of them alike.
/// </summary>
internal const string FullVersion = "8.0" + ".20242.693";
internal const string VersionString = "8.0.20242.693";
}
