// Stand-in for the C1.Util.Win.Win32 helpers (shared library): the members part 021's masked cell
// editor calls. Window styles are kept per handle and the edit-control messages are answered from the
// managed TextBox, so nothing here needs user32 (absent under Mono).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace C1.Util.Win
{
    public static partial class Win32
    {
        public const int GWL_STYLE = -16;
        public const int EM_SETRECT = 0xB3;
        public const int EM_LINEFROMCHAR = 0xC9;
        public const int EM_GETLINECOUNT = 0xBA;

        private static readonly Dictionary<IntPtr, int> windowLongs = new Dictionary<IntPtr, int>();

        public struct RECT
        {
            public int left, top, right, bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public int Height => bottom - top;

            public void Offset(int dx, int dy)
            {
                left += dx;
                right += dx;
                top += dy;
                bottom += dy;
            }
        }

        public static int GetWindowLong(IntPtr hWnd, int index)
        {
            lock (windowLongs)
                return windowLongs.TryGetValue(hWnd, out int value) && index == GWL_STYLE ? value : 0;
        }

        public static int SetWindowLong(IntPtr hWnd, int index, int value)
        {
            int old = GetWindowLong(hWnd, index);
            if (index == GWL_STYLE)
                lock (windowLongs)
                    windowLongs[hWnd] = value;
            return old;
        }

        /// <summary>Answers the edit-control line queries from the text box that owns the handle.</summary>
        public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            TextBoxBase box = Control.FromHandle(hWnd) as TextBoxBase;
            if (box == null)
                return 0;
            switch (msg)
            {
                case EM_GETLINECOUNT:
                    return box.GetLineFromCharIndex(box.TextLength) + 1;
                case EM_LINEFROMCHAR:
                    return box.GetLineFromCharIndex(wParam.ToInt32());
                default:
                    return 0;
            }
        }

        /// <summary>The formatting rectangle has no managed equivalent; the box keeps its client area.</summary>
        public static int SendMessageRect(IntPtr hWnd, int msg, IntPtr wParam, ref RECT rect)
        {
            return 0;
        }

        public static int LOWORD(int value) => value & 0xFFFF;
    }
}
