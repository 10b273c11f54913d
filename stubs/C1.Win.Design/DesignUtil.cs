// Stand-in for the design-time helpers of the maker's shared library (C1.Win.Design): tells whether
// code runs inside a designer (used by 020).
using System.ComponentModel;

namespace C1.Win.Design
{
    public static class DesignUtil
    {
        /// <summary>True while a designer (not the running program) hosts the components.</summary>
        public static bool IsInDesignMode()
        {
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }
    }
}
