// Stand-in for the C1.Util.Win.Win32 helpers (shared library): the members part 006 calls. The
// window message goes to user32 on Windows only; elsewhere there is no window manager to tell.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace C1.Util.Win
{
    public static partial class Win32
    {
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessageWin(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return IntPtr.Zero;
            return SendMessageWin(hWnd, msg, wParam, lParam);
        }

        /// <summary>Bounds of an EMF record, inclusive-exclusive as GDI writes them.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECTL
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public Rectangle ToRectangle()
            {
                return Rectangle.FromLTRB(left, top, right, bottom);
            }
        }

        /// <summary>Text output record as an EMF enumeration hands it over (the record header left off).</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EMRTEXT
        {
            public int ptlReferenceX;
            public int ptlReferenceY;
            public int nChars;
            public int offString;
            public int fOptions;
            public RECTL rcl;
            public int offDx;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EMREXTTEXTOUTW
        {
            public RECTL rclBounds;
            public int iGraphicsMode;
            public float exScale;
            public float eyScale;
            public EMRTEXT emrtext;
        }
    }
}
