/// <summary>
/// Version constants: FullVersion and ProductVersion both spell out s_tfm followed by s_bld as one
/// literal.
/// </summary>
internal static class BuildVersions
{
    const string s_bld = ".20242.693";
    const string s_tfm = "8.0";
    internal const string FullVersion = "8.0.20242.693";
    internal const string ProductVersion = "8.0.20242.693";
}
