/*
 * Version and product name constants; AssemblyVersion joins _S_VERSION and _S_PUBLISHINFO_ at
 * compile time, and ProductVersion is the same string.
 */
using System.ComponentModel;
using System.Resources;

internal static class VersionInfo
{
    private const string _S_PUBLISHINFO_ = ".20242.693";
    private const string _S_VERSION = "8.0";

    internal const string AssemblyVersion = _S_VERSION + _S_PUBLISHINFO_;
    internal const string ProductVersion = AssemblyVersion;
}

/// <summary>
/// Hidden from designers and editor completion through EditorBrowsable and Browsable.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
internal static class ProductInfo
{
    public const string ProductNamespace = "C1.Win.RulesManager";
    public const string ProductName = "RulesManager for .NET";
}
