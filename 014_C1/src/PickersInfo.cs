/// <summary>
/// Version strings as constants, which the compiler inlines into any code that references them.
/// </summary>
internal static class VersionInfo
{
	private const string BuildSuffix = ".20242.693";
	private const string MajorVersion = "8.0";
	internal const string FullVersion = "8.0.20242.693";
	internal const string AssemblyVersion = "8.0.20242.693";
}

/// <summary>
/// These attributes hide the class from IntelliSense and from the property browser.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.ComponentModel.Browsable(false)]
internal static class ProductInfo
{
	public const string ProductNamespace = "C1.Win.Input.Pickers";
	public const string ProductDisplayName = "Pickers for .NET";
}
