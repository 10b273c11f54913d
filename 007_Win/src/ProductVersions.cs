/// <summary>
/// Pairs theme version numbers with framework build strings; each full string is the theme version,
/// a space, and then the build. Each theme version is also parsed into a System.Version for
/// comparison. ThemeMinVersion and ThemeCurrentVersion hold the same text as
/// ControlThemeVersion.Min and Current.
/// </summary>
internal static class ProductVersions
{
    internal const string FrameworkVersion50 = "5.0";

    internal const string ThemeVersion10 = "1.0";

    internal const string FrameworkBuild20133 = "5.0.20133.12";

    internal const string ThemeMinVersion = ThemeVersion10 + " " + FrameworkBuild20133;

    /// <summary>
    /// Built once when the class is first used. A two-part string such as 1.1 gives a Build of -1,
    /// so Version11 compares below Version111.
    /// </summary>
    internal static readonly System.Version Version10 = new System.Version(ThemeVersion10);

    internal const string ThemeVersion11 = "1.1";

    internal const string FrameworkBuild20141 = "5.0.20141.20";

    internal const string ThemeCurrentVersion = ThemeVersion11 + " " + FrameworkBuild20141;

    internal static readonly System.Version Version11 = new System.Version(ThemeVersion11);

    internal const string ThemeVersion111 = "1.1.1";

    internal const string FrameworkBuild20141Patch = "5.0.20141.30";

    internal const string ThemeVersion111Full = ThemeVersion111 + " " + FrameworkBuild20141Patch;

    internal static readonly System.Version Version111 = new System.Version(ThemeVersion111);

    internal const string ThemeVersion112 = "1.1.2";

    internal const string FrameworkBuild20202 = "5.0.20202.429";

    internal const string ThemeVersion112Full = ThemeVersion112 + " " + FrameworkBuild20202;

    internal static readonly System.Version Version112 = new System.Version(ThemeVersion112);

    internal const string ThemeVersion113 = "1.1.3";

    internal const string FrameworkBuild20202Repeat = "5.0.20202.429";

    /// <summary>
    /// Follows the same pattern with version 1.1.3 and the same build text as the 1.1.2 entry.
    /// </summary>
    internal const string IconSizes = ThemeVersion113 + " " + FrameworkBuild20202Repeat;

    internal static readonly System.Version Version113 = new System.Version(ThemeVersion113);
}
