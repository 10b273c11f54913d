/*
 * Computes half the system double-click width and height once, in the static constructor. Integer
 * division drops the remainder, so a width of 5 gives 2.
 */
using System.Drawing;
using System.Windows.Forms;

internal static class DoubleClickMetrics
{
    internal const long MaxLongValue = long.MaxValue;
    internal const float DefaultTickSize = 10f;
    internal static int DoubleClickHalfWidth;
    internal static int DoubleClickHalfHeight;

    static DoubleClickMetrics()
    {
        Size size = SystemInformation.DoubleClickSize;
        DoubleClickHalfWidth = size.Width / 2;
        DoubleClickHalfHeight = size.Height / 2;
    }
}
