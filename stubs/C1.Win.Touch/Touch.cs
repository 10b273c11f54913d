// Stand-in for the maker's touch library (C1.Win.Touch): the Windows 8 check, the touch clock and
// the manipulation interfaces its callers implement. No touch input reaches a window here (Windows
// pointer messages only), so nothing calls the destinations.
using System;
using System.Diagnostics;

namespace C1.Win.Touch
{
    [Flags]
    public enum Manipulations { None = 0, TranslateX = 1, TranslateY = 2 }

    public class ManipulationConfiguration
    {
        public Manipulations SupportedManipulations { get; set; }
    }

    public class TouchManipulation
    {
        public float OriginX { get; set; }
        public float OriginY { get; set; }
        public bool End { get; set; }
        public ManipulationConfiguration Configuration { get; } = new ManipulationConfiguration();
    }

    public interface ITouchDestination
    {
        void StartManipulation(TouchManipulation manipulation);
        void ProcessManipulation(TouchManipulation manipulation);
    }

    public static class TouchProcessor
    {
        /// <summary>True on Windows 8 (NT 6.2) and later.</summary>
        public static bool IsWindows8
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                return os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 2);
            }
        }

        /// <summary>The touch clock in 100-nanosecond ticks.</summary>
        public static long GetTimestamp() => Stopwatch.GetTimestamp() * 10000000L / Stopwatch.Frequency;
    }
}
