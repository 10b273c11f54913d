/// <summary>
/// Holds shared layout constants and the current screen DPI; SetScreenDpi stores both axes and sets
/// ScaleFactor to their average over 96, e.g. 144 and 144 give 1.5.
/// </summary>
internal static class ScreenMetrics
{
    internal const float BaseGap = 10f;
    internal const float Tolerance = 0.05f;
    internal const float SmallTolerance = 0.003f;
    internal const float HalfStep = 0.5f;
    internal const float LowerLimit = -80f;
    internal const float UpperLimit = -80f;
    internal const double MaxIterations = 8e6;
    internal const double ScaleRatio = 0.2;
    internal const double HalfRatio = 0.5;
    internal static float ScaleFactor = 1f;
    internal static float DpiX = 96f;
    internal static float DpiY = 96f;
    internal static void SetScreenDpi(float dpix, float dpiy)
    {
        ScaleFactor = (dpix + dpiy) / 192f;
        DpiX = dpix;
        DpiY = dpiy;
    }
}
