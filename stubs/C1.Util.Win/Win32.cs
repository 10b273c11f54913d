// Stand-in for the maker's Win32 helper class (C1.Util.Win.Win32). Its callers ask for window,
// message, caret, device-context and locale services; each member here does the managed equivalent
// through Windows Forms and System.Drawing, with no user32/gdi32 entry point (Mono has none):
// messages go to the target control's WndProc, window styles are read from and written to the
// control's own properties, device contexts are System.Drawing Graphics, GDI brushes are managed
// brushes behind a handle. A surface can't be read back through Graphics, so XOR and invert
// drawing is approximated by a translucent fill. There is no print-ticket service here: those
// calls report E_NOTIMPL.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace C1.Util.Win
{
    /// <summary>
    /// Device capability indexes of GetDeviceCaps.
    /// </summary>
    public enum DeviceCap
    {
        LOGPIXELSX = 88,
        LOGPIXELSY = 90
    }

    public static class Win32
    {
        public const int GWL_STYLE = -16;
        public const int EM_SETRECT = 0xB3;
        public const int EM_GETLINECOUNT = 0xBA;
        public const int EM_LINEFROMCHAR = 0xC9;
        public const int R2_XORPEN = 7;

        private const int GWL_EXSTYLE = -20;
        private const int WS_BORDER = 0x00800000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_DISABLED = 0x08000000;
        private const int WS_HSCROLL = 0x00100000;
        private const int WS_VSCROLL = 0x00200000;
        private const int WS_EX_TOPMOST = 0x00000008;
        private const int WS_EX_COMPOSITED = 0x02000000;
        private const int EM_CHARFROMPOS = 0xD7;
        private const int R2_COPYPEN = 13;
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        /// <summary>
        /// Window messages named by their callers.
        /// </summary>
        public enum WM
        {
            WM_NCHITTEST = 0x0084,
            WM_NCMOUSEMOVE = 0x00A0,
            WM_NCLBUTTONDOWN = 0x00A1,
            WM_NCLBUTTONUP = 0x00A2
        }

        #region structures

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;

            public POINT(Point point)
            {
                x = point.X;
                y = point.Y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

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

            public void CopyFrom(Rectangle rect)
            {
                left = rect.Left;
                top = rect.Top;
                right = rect.Right;
                bottom = rect.Bottom;
            }

            public Rectangle ToRectangle()
            {
                return Rectangle.FromLTRB(left, top, right, bottom);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CHARRANGE
        {
            public int cpMin;
            public int cpMax;
        }

        /// <summary>
        /// A range of text to format, with its rectangles in twips.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct FORMATRANGE
        {
            public IntPtr hdc;
            public IntPtr hdcTarget;
            public RECT rc;
            public RECT rcPage;
            public CHARRANGE chrg;
        }

        /// <summary>
        /// The public part of a printer's DEVMODE, up to the fields its callers read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public short dmOrientation;
            public short dmPaperSize;
            public short dmPaperLength;
            public short dmPaperWidth;
            public short dmScale;
            public short dmCopies;
            public short dmDefaultSource;
            public short dmPrintQuality;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
        }

        // Metafile records as an EnumerateMetafile callback hands them over: the record data that
        // follows the record type and size.

        [StructLayout(LayoutKind.Sequential)]
        public struct EMRSETTEXTALIGN
        {
            public uint iMode;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EMRSELECTOBJECT
        {
            public uint ihObject;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EMRDELETEOBJECT
        {
            public uint ihObject;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EMREXTTEXTOUTW
        {
            public RECT rclBounds;
            public uint iGraphicsMode;
            public float exScale;
            public float eyScale;
            public EMRTEXT emrtext;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EMRTEXT
        {
            public POINT ptlReference;
            public uint nChars;
            public uint offString;
            public uint fOptions;
            public RECT rcl;
            public uint offDx;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public unsafe struct LOGFONT_UNMANAGED
        {
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;
            public fixed char lfFaceName[32];
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EXTLOGFONT_UNMANAGED
        {
            public LOGFONT_UNMANAGED elfLogFont;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EMREXTCREATEFONTINDIRECT_UNMANAGED
        {
            public uint ihFont;
            public EXTLOGFONT_UNMANAGED elfw;
        }

        #endregion

        #region windows and messages

        private static readonly MethodInfo WndProcMethod = typeof(Control).GetMethod("WndProc",
            BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Message).MakeByRefType() }, null);
        private static readonly PropertyInfo CreateParamsProperty = typeof(Control).GetProperty("CreateParams",
            BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly PropertyInfo DoubleBufferedProperty = typeof(Control).GetProperty("DoubleBuffered",
            BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Sends a message to the window's WndProc and returns its result. Edit-control line queries
        /// are answered from the text box itself.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (Control.FromHandle(hWnd) is TextBoxBase textBox)
            {
                switch (msg)
                {
                    case EM_GETLINECOUNT:
                        return textBox.GetLineFromCharIndex(textBox.TextLength) + 1;
                    case EM_LINEFROMCHAR:
                        int index = (int)wParam.ToInt64();
                        return textBox.GetLineFromCharIndex(index < 0 ? textBox.SelectionStart : index);
                }
            }
            return (int)Dispatch(hWnd, msg, wParam, lParam).ToInt64();
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            return SendMessage(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
        }

        /// <summary>
        /// EM_CHARFROMPOS is answered from the text box (the character nearest the point); other
        /// messages get the point by reference.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, uint msg, int wParam, ref POINT lParam)
        {
            if (msg == EM_CHARFROMPOS && Control.FromHandle(hWnd) is TextBoxBase textBox)
            {
                int index = CharFromPosition(textBox, new Point(lParam.x, lParam.y));
                return textBox is RichTextBox ? index : (textBox.GetLineFromCharIndex(index) << 16) | (index & 0xFFFF);
            }
            return (int)DispatchByRef(hWnd, (int)msg, new IntPtr(wParam), ref lParam).ToInt64();
        }

        public static int SendMessageRect(IntPtr hWnd, int msg, IntPtr wParam, ref RECT lParam)
        {
            return (int)DispatchByRef(hWnd, msg, wParam, ref lParam).ToInt64();
        }

        /// <summary>
        /// Queues the message for the window's thread and returns at once.
        /// </summary>
        public static bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null || !control.IsHandleCreated)
                return false;
            control.BeginInvoke(new Action(() => Dispatch(hWnd, msg, wParam, lParam)));
            return true;
        }

        private static IntPtr Dispatch(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;
            object[] args = { Message.Create(hWnd, msg, wParam, lParam) };
            try
            {
                WndProcMethod.Invoke(control, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return ((Message)args[0]).Result;
        }

        private static IntPtr DispatchByRef<T>(IntPtr hWnd, int msg, IntPtr wParam, ref T lParam) where T : struct
        {
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            try
            {
                Marshal.StructureToPtr(lParam, buffer, false);
                IntPtr result = Dispatch(hWnd, msg, wParam, buffer);
                lParam = (T)Marshal.PtrToStructure(buffer, typeof(T));
                return result;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The index of the character whose cell holds the point, else of the nearest one on the
        /// point's line (the last one when the point is past the text).
        /// </summary>
        private static int CharFromPosition(TextBoxBase textBox, Point point)
        {
            int lineHeight = textBox.Font.Height;
            int best = textBox.TextLength;
            int bestDistance = int.MaxValue;
            for (int i = 0; i < textBox.TextLength; i++)
            {
                Point p = textBox.GetPositionFromCharIndex(i);
                int dy = point.Y < p.Y ? p.Y - point.Y : point.Y >= p.Y + lineHeight ? point.Y - p.Y - lineHeight + 1 : 0;
                int distance = dy * 10000 + Math.Abs(point.X - p.X);
                if (point.X >= p.X && dy == 0)
                    distance = point.X - p.X;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i;
                }
            }
            return best;
        }

        /// <summary>
        /// Shows (any show command) or hides (SW_HIDE) the window; returns whether it was visible.
        /// </summary>
        public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            bool wasVisible = control.Visible;
            // SW_SHOWNOACTIVATE (4) and SW_SHOWNA (8) show a form without activating it.
            if ((nCmdShow == 4 || nCmdShow == 8) && control is Form && !wasVisible)
                ShowWithoutActivation(control);
            else
                control.Visible = nCmdShow != 0;
            // a window whose handle was made alone gets its child windows too, as a Win32 window has them
            if (nCmdShow != 0)
                control.CreateControl();
            return wasVisible;
        }

        private static Action<Control, bool> s_controlSetVisibleCore;

        /// <summary>
        /// Shows a form through Control.SetVisibleCore, past Form's override: Mono's Form focuses the
        /// form it shows (whatever ShowWithoutActivation says), which would take the focus away from
        /// the control the window is shown for.
        /// </summary>
        private static void ShowWithoutActivation(Control control)
        {
            if (s_controlSetVisibleCore == null)
            {
                MethodInfo setVisibleCore = typeof(Control).GetMethod("SetVisibleCore",
                    BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool) }, null);
                var method = new System.Reflection.Emit.DynamicMethod("ControlSetVisibleCore", null,
                    new[] { typeof(Control), typeof(bool) }, typeof(Control), true);
                System.Reflection.Emit.ILGenerator il = method.GetILGenerator();
                il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
                il.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
                il.Emit(System.Reflection.Emit.OpCodes.Call, setVisibleCore);
                il.Emit(System.Reflection.Emit.OpCodes.Ret);
                s_controlSetVisibleCore = (Action<Control, bool>)method.CreateDelegate(typeof(Action<Control, bool>));
            }
            s_controlSetVisibleCore(control, true);
        }

        /// <summary>
        /// Moves, sizes and orders the window as the flags allow: HWND_TOPMOST (-1) and
        /// HWND_NOTOPMOST (-2) set a form's TopMost, HWND_TOP (0) and HWND_BOTTOM (1) bring it to the
        /// front or send it back.
        /// </summary>
        public static bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags)
        {
            const uint SWP_NOSIZE = 0x1, SWP_NOMOVE = 0x2, SWP_NOZORDER = 0x4, SWP_SHOWWINDOW = 0x40, SWP_HIDEWINDOW = 0x80;
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            if ((uFlags & SWP_NOZORDER) == 0)
            {
                switch (hWndInsertAfter)
                {
                    case -1:
                    case -2:
                        if (control is Form form)
                            form.TopMost = hWndInsertAfter == -1;
                        break;
                    case 0:
                        control.BringToFront();
                        break;
                    case 1:
                        control.SendToBack();
                        break;
                }
            }
            BoundsSpecified specified = BoundsSpecified.None;
            if ((uFlags & SWP_NOMOVE) == 0)
                specified |= BoundsSpecified.Location;
            if ((uFlags & SWP_NOSIZE) == 0)
                specified |= BoundsSpecified.Size;
            if (specified != BoundsSpecified.None)
                control.SetBounds(x, y, cx, cy, specified);
            if ((uFlags & SWP_SHOWWINDOW) != 0)
                control.Visible = true;
            else if ((uFlags & SWP_HIDEWINDOW) != 0)
                control.Visible = false;
            return true;
        }

        /// <summary>
        /// Moves the window under a new parent (none: a form becomes top-level); returns the old
        /// parent.
        /// </summary>
        public static IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent)
        {
            Control child = Control.FromHandle(hWndChild);
            if (child == null)
                return IntPtr.Zero;
            Control oldParent = child.Parent;
            Control newParent = hWndNewParent == IntPtr.Zero ? null : Control.FromHandle(hWndNewParent);
            if (newParent == oldParent)
                return oldParent == null ? IntPtr.Zero : oldParent.Handle;
            if (child is Form form)
                form.TopLevel = newParent == null;
            child.Parent = newParent;
            return oldParent == null ? IntPtr.Zero : oldParent.Handle;
        }

        /// <summary>
        /// GA_PARENT (1), GA_ROOT (2) or GA_ROOTOWNER (3) of the window.
        /// </summary>
        public static IntPtr GetAncestor(IntPtr hWnd, int gaFlags)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;
            if (gaFlags == 1)
                return control.Parent == null ? IntPtr.Zero : control.Parent.Handle;
            while (control.Parent != null)
                control = control.Parent;
            if (gaFlags == 3)
            {
                while (control is Form form && form.Owner != null)
                    control = form.Owner;
            }
            return control.Handle;
        }

        /// <summary>
        /// The window that has the keyboard focus.
        /// </summary>
        public static IntPtr GetFocus()
        {
            Control focused = Find(c => c.Focused);
            return focused == null ? IntPtr.Zero : focused.Handle;
        }

        public static bool IsChild(IntPtr hWndParent, IntPtr hWnd)
        {
            Control parent = Control.FromHandle(hWndParent);
            Control child = Control.FromHandle(hWnd);
            return parent != null && child != null && parent != child && parent.Contains(child);
        }

        /// <summary>
        /// Ends the mouse capture of whichever control holds it.
        /// </summary>
        public static bool ReleaseCapture()
        {
            Control captured = Find(c => c.Capture);
            if (captured != null)
                captured.Capture = false;
            return true;
        }

        private static Control Find(Predicate<Control> match)
        {
            foreach (Form form in Application.OpenForms)
            {
                Control found = Find(form, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static Control Find(Control control, Predicate<Control> match)
        {
            if (match(control))
                return control;
            foreach (Control child in control.Controls)
            {
                Control found = Find(child, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// GWL_STYLE or GWL_EXSTYLE of the window: its creation styles brought up to date with its
        /// visibility, enabled state, border, scroll bars and top-most state.
        /// </summary>
        public static int GetWindowLong(IntPtr hWnd, int nIndex)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return 0;
            CreateParams cp = (CreateParams)CreateParamsProperty.GetValue(control, null);
            if (nIndex == GWL_STYLE)
            {
                int style = cp.Style;
                style = Set(style, WS_VISIBLE, control.Visible);
                style = Set(style, WS_DISABLED, !control.Enabled);
                if (control is TextBoxBase textBox)
                    style = Set(style, WS_BORDER, textBox.BorderStyle == BorderStyle.FixedSingle);
                if (control is ScrollableControl scrollable && scrollable.AutoScroll)
                {
                    style = Set(style, WS_HSCROLL, scrollable.HorizontalScroll.Visible);
                    style = Set(style, WS_VSCROLL, scrollable.VerticalScroll.Visible);
                }
                return style;
            }
            if (nIndex == GWL_EXSTYLE)
            {
                int exStyle = cp.ExStyle;
                if (control is Form form)
                    exStyle = Set(exStyle, WS_EX_TOPMOST, form.TopMost);
                if ((bool)DoubleBufferedProperty.GetValue(control, null))
                    exStyle |= WS_EX_COMPOSITED;
                return exStyle;
            }
            return 0;
        }

        /// <summary>
        /// Applies the style bits that have a Windows Forms counterpart (visible, disabled, text box
        /// border; top-most, composited = double buffered); returns the previous value.
        /// </summary>
        public static int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return 0;
            int old = GetWindowLong(hWnd, nIndex);
            int changed = old ^ dwNewLong;
            if (nIndex == GWL_STYLE)
            {
                if ((changed & WS_BORDER) != 0 && control is TextBoxBase textBox)
                    textBox.BorderStyle = (dwNewLong & WS_BORDER) != 0 ? BorderStyle.FixedSingle : BorderStyle.None;
                if ((changed & WS_DISABLED) != 0)
                    control.Enabled = (dwNewLong & WS_DISABLED) == 0;
                if ((changed & WS_VISIBLE) != 0)
                    control.Visible = (dwNewLong & WS_VISIBLE) != 0;
            }
            else if (nIndex == GWL_EXSTYLE)
            {
                if ((changed & WS_EX_COMPOSITED) != 0)
                    DoubleBufferedProperty.SetValue(control, (dwNewLong & WS_EX_COMPOSITED) != 0, null);
                if ((changed & WS_EX_TOPMOST) != 0 && control is Form form)
                    form.TopMost = (dwNewLong & WS_EX_TOPMOST) != 0;
            }
            return old;
        }

        private static int Set(int value, int bit, bool on)
        {
            return on ? value | bit : value & ~bit;
        }

        public static int GET_X_LPARAM(IntPtr lParam)
        {
            return (short)(lParam.ToInt64() & 0xFFFF);
        }

        public static int GET_Y_LPARAM(IntPtr lParam)
        {
            return (short)((lParam.ToInt64() >> 16) & 0xFFFF);
        }

        public static int LOWORD(int value)
        {
            return value & 0xFFFF;
        }

        public static int LOWORD(IntPtr value)
        {
            return (int)(value.ToInt64() & 0xFFFF);
        }

        #endregion

        #region caret and text

        public static uint GetCaretBlinkTime()
        {
            return (uint)SystemInformation.CaretBlinkTime;
        }

        /// <summary>
        /// The caret position, in client coordinates, of the focused text box.
        /// </summary>
        public static bool GetCaretPos(ref Point point)
        {
            if (!(Control.FromHandle(GetFocus()) is TextBoxBase textBox))
                return false;
            int index = textBox.SelectionStart;
            if (index < textBox.TextLength)
            {
                point = textBox.GetPositionFromCharIndex(index);
            }
            else if (index > 0)
            {
                Point last = textBox.GetPositionFromCharIndex(index - 1);
                Size size = TextRenderer.MeasureText(textBox.Text.Substring(index - 1, 1), textBox.Font, Size.Empty, TextFormatFlags.NoPadding);
                point = new Point(last.X + size.Width, last.Y);
            }
            else
            {
                point = Point.Empty;
            }
            return true;
        }

        /// <summary>
        /// Lays out the range chrg of the window's text within the width of rc (twips) and returns
        /// the height it takes, in twips; rc.bottom is set to match.
        /// </summary>
        public static int FormatRange(IntPtr hWnd, ref FORMATRANGE formatRange)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return 0;
            string text = control.Text;
            int start = Math.Max(0, Math.Min(formatRange.chrg.cpMin, text.Length));
            int end = formatRange.chrg.cpMax < 0 ? text.Length : Math.Max(start, Math.Min(formatRange.chrg.cpMax, text.Length));
            float dpiX = 96, dpiY = 96;
            using (Graphics g = control.CreateGraphics())
            {
                dpiX = g.DpiX;
                dpiY = g.DpiY;
            }
            long widthTwips = (long)formatRange.rc.right - formatRange.rc.left;
            int width = (int)Math.Min(int.MaxValue, widthTwips * dpiX / 1440);
            Size size = TextRenderer.MeasureText(text.Substring(start, end - start), control.Font,
                new Size(width, int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);
            int height = (int)(size.Height * 1440 / dpiY);
            formatRange.rc.bottom = formatRange.rc.top + height;
            return height;
        }

        #endregion

        #region device contexts and GDI objects

        /// <summary>
        /// Managed objects behind the handles this class gives out: Graphics for device contexts,
        /// brushes for brush handles.
        /// </summary>
        private static readonly Dictionary<IntPtr, object> s_objects = new Dictionary<IntPtr, object>();
        private static readonly Dictionary<IntPtr, Graphics> s_windowDcs = new Dictionary<IntPtr, Graphics>();
        private static readonly Dictionary<IntPtr, DcState> s_dcStates = new Dictionary<IntPtr, DcState>();

        private class DcState
        {
            public int Rop2 = R2_COPYPEN;
            public Region Clip;
        }

        private static IntPtr AddObject(object o)
        {
            IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(o));
            lock (s_objects)
                s_objects[handle] = o;
            return handle;
        }

        private static object RemoveObject(IntPtr handle)
        {
            lock (s_objects)
            {
                if (!s_objects.TryGetValue(handle, out object o))
                    return null;
                s_objects.Remove(handle);
                GCHandle.FromIntPtr(handle).Free();
                return o;
            }
        }

        private static object GetObject(IntPtr handle)
        {
            lock (s_objects)
                return s_objects.TryGetValue(handle, out object o) ? o : null;
        }

        /// <summary>
        /// The Graphics behind a device context given out here, else null.
        /// </summary>
        private static Graphics GetGraphics(IntPtr hdc)
        {
            lock (s_windowDcs)
            {
                if (s_windowDcs.TryGetValue(hdc, out Graphics g))
                    return g;
            }
            return GetObject(hdc) as Graphics;
        }

        private static DcState GetState(IntPtr hdc)
        {
            lock (s_dcStates)
            {
                if (!s_dcStates.TryGetValue(hdc, out DcState state))
                    s_dcStates[hdc] = state = new DcState();
                return state;
            }
        }

        /// <summary>
        /// An information context for the display: a Graphics of the screen.
        /// </summary>
        public static IntPtr CreateIC(string driver, IntPtr device, IntPtr output, IntPtr initData)
        {
            Graphics g;
            try
            {
                g = Graphics.FromHwnd(IntPtr.Zero);
            }
            catch (Exception)
            {
                g = Graphics.FromImage(new Bitmap(1, 1));
            }
            return AddObject(g);
        }

        public static bool DeleteDC(IntPtr hdc)
        {
            if (!(GetObject(hdc) is Graphics))
                return false;
            ((Graphics)RemoveObject(hdc)).Dispose();
            ForgetState(hdc);
            return true;
        }

        /// <summary>
        /// LOGPIXELSX / LOGPIXELSY of the context: the resolution of its Graphics.
        /// </summary>
        public static int GetDeviceCaps(IntPtr hdc, int nIndex)
        {
            Graphics own = GetGraphics(hdc);
            Graphics g = own ?? Graphics.FromHdc(hdc);
            try
            {
                switch (nIndex)
                {
                    case (int)DeviceCap.LOGPIXELSX:
                        return (int)Math.Round(g.DpiX);
                    case (int)DeviceCap.LOGPIXELSY:
                        return (int)Math.Round(g.DpiY);
                    default:
                        return 0;
                }
            }
            finally
            {
                if (own == null)
                    g.Dispose();
            }
        }

        /// <summary>
        /// A device context of the window (the screen for none).
        /// </summary>
        public static IntPtr GetDC(IntPtr hWnd)
        {
            Graphics g = Graphics.FromHwnd(hWnd);
            IntPtr hdc = g.GetHdc();
            lock (s_windowDcs)
                s_windowDcs[hdc] = g;
            return hdc;
        }

        public static int ReleaseDC(IntPtr hWnd, IntPtr hdc)
        {
            Graphics g;
            lock (s_windowDcs)
            {
                if (!s_windowDcs.TryGetValue(hdc, out g))
                    return 0;
                s_windowDcs.Remove(hdc);
            }
            g.ReleaseHdc(hdc);
            g.Dispose();
            ForgetState(hdc);
            return 1;
        }

        private static void ForgetState(IntPtr hdc)
        {
            lock (s_dcStates)
            {
                if (s_dcStates.TryGetValue(hdc, out DcState state))
                {
                    state.Clip?.Dispose();
                    s_dcStates.Remove(hdc);
                }
            }
        }

        public static int ColorToWin32(Color color)
        {
            return color.R | (color.G << 8) | (color.B << 16);
        }

        public static IntPtr CreateSolidBrush(int colorref)
        {
            return AddObject(new SolidBrush(Color.FromArgb(colorref & 0xFF, (colorref >> 8) & 0xFF, (colorref >> 16) & 0xFF)));
        }

        /// <summary>
        /// Deletes a brush made here, or releases a region handle (Region.GetHrgn).
        /// </summary>
        public static bool DeleteObject(IntPtr hObject)
        {
            if (hObject == IntPtr.Zero)
                return false;
            if (GetObject(hObject) != null)
            {
                (RemoveObject(hObject) as IDisposable)?.Dispose();
                return true;
            }
            using (Region region = new Region())
                region.ReleaseHrgn(hObject);
            return true;
        }

        /// <summary>
        /// Sets the mix mode of the context; returns the previous one.
        /// </summary>
        public static int SetROP2(IntPtr hdc, int rop2)
        {
            DcState state = GetState(hdc);
            int old = state.Rop2;
            state.Rop2 = rop2;
            return old;
        }

        /// <summary>
        /// Clips later drawing on the context to the region (none: no clipping); returns NULLREGION
        /// (1), SIMPLEREGION (2) or COMPLEXREGION (3).
        /// </summary>
        public static int SelectClipRgn(IntPtr hdc, IntPtr hrgn)
        {
            DcState state = GetState(hdc);
            state.Clip?.Dispose();
            state.Clip = hrgn == IntPtr.Zero ? null : Region.FromHrgn(hrgn);
            if (state.Clip == null)
                return 2;
            using (Matrix identity = new Matrix())
            {
                int rectangles = state.Clip.GetRegionScans(identity).Length;
                return rectangles == 0 ? 1 : rectangles == 1 ? 2 : 3;
            }
        }

        /// <summary>
        /// Fills the region with the brush; in an XOR or NOT mix mode the fill is translucent.
        /// </summary>
        public static bool FillRgn(IntPtr hdc, IntPtr hrgn, IntPtr hbr)
        {
            if (!(GetObject(hbr) is SolidBrush brush))
                return false;
            DcState state = GetState(hdc);
            Color color = state.Rop2 == R2_COPYPEN ? brush.Color : Color.FromArgb(96, brush.Color);
            using (Region region = Region.FromHrgn(hrgn))
                Draw(hdc, g => { using (var fill = new SolidBrush(color)) g.FillRegion(fill, region); });
            return true;
        }

        /// <summary>
        /// Marks the rectangle as inverted: a translucent highlight over it.
        /// </summary>
        public static bool InvertRect(IntPtr hdc, ref RECT rect)
        {
            Rectangle r = rect.ToRectangle();
            Draw(hdc, g => { using (var fill = new SolidBrush(Color.FromArgb(96, SystemColors.Highlight))) g.FillRectangle(fill, r); });
            return true;
        }

        private static void Draw(IntPtr hdc, Action<Graphics> draw)
        {
            Graphics own = GetGraphics(hdc);
            Graphics g = own ?? Graphics.FromHdc(hdc);
            try
            {
                Region clip = GetState(hdc).Clip;
                if (clip != null)
                    g.SetClip(clip, CombineMode.Replace);
                draw(g);
            }
            finally
            {
                if (own == null)
                    g.Dispose();
                else
                    g.ResetClip();
            }
        }

        #endregion

        #region memory, shell and locale

        /// <summary>
        /// Memory handles here are fixed: the handle is the address.
        /// </summary>
        public static IntPtr GlobalLock(IntPtr hMem)
        {
            return hMem;
        }

        public static bool GlobalUnlock(IntPtr hMem)
        {
            return false;
        }

        public static IntPtr GlobalFree(IntPtr hMem)
        {
            if (hMem != IntPtr.Zero)
                Marshal.FreeHGlobal(hMem);
            return IntPtr.Zero;
        }

        // No COM stream or print-ticket provider is available here.

        public static int CreateStreamOnHGlobal(IntPtr hGlobal, bool deleteOnRelease, ref IntPtr stream)
        {
            return E_NOTIMPL;
        }

        public static int PTOpenProvider(string printerName, int version, ref IntPtr provider)
        {
            return E_NOTIMPL;
        }

        public static int PTConvertDevModeToPrintTicket(IntPtr provider, int devModeSize, IntPtr devMode, int scope, IntPtr printTicket)
        {
            return E_NOTIMPL;
        }

        public static int PTCloseProvider(IntPtr provider)
        {
            return E_NOTIMPL;
        }

        /// <summary>
        /// Opens the file with the verb through the shell; above 32 on success, else an error code
        /// (2: not found).
        /// </summary>
        public static IntPtr ShellExecute(IntPtr hwnd, string verb, string file, string parameters, string directory, int showCmd)
        {
            try
            {
                var info = new ProcessStartInfo(file, parameters ?? string.Empty)
                {
                    UseShellExecute = true,
                    Verb = verb ?? string.Empty,
                    WorkingDirectory = directory ?? string.Empty,
                    WindowStyle = showCmd == 0 ? ProcessWindowStyle.Hidden : showCmd == 3 ? ProcessWindowStyle.Maximized
                        : showCmd == 2 || showCmd == 6 || showCmd == 7 ? ProcessWindowStyle.Minimized : ProcessWindowStyle.Normal
                };
                Process.Start(info)?.Dispose();
                return new IntPtr(33);
            }
            catch (Exception)
            {
                return new IntPtr(2);
            }
        }

        /// <summary>
        /// The locale value asked for (LOCALE_IMEASURE: "0" metric, "1" U.S.), written with its
        /// terminating NUL; returns the characters written, or the size needed when cchData is 0.
        /// </summary>
        public static unsafe int GetLocaleInfoUnsafe(uint locale, uint lcType, char* lpLCData, int cchData)
        {
            const uint LOCALE_IMEASURE = 0x0D;
            if (lcType != LOCALE_IMEASURE)
                return 0;
            CultureInfo culture = locale == 0x400 || locale == 0x800 || locale == 0
                ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo((int)locale);
            RegionInfo region;
            try
            {
                region = new RegionInfo(culture.Name);
            }
            catch (ArgumentException)
            {
                region = RegionInfo.CurrentRegion;
            }
            string value = region.IsMetric ? "0" : "1";
            if (cchData == 0)
                return value.Length + 1;
            if (cchData < value.Length + 1)
                return 0;
            for (int i = 0; i < value.Length; i++)
                lpLCData[i] = value[i];
            lpLCData[value.Length] = '\0';
            return value.Length + 1;
        }

        public static bool IsWin11()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major >= 10 && os.Version.Build >= 22000;
        }

        #endregion
    }
}
