// Stand-in for C1.Framework.ScrollableControl, XView, XViewHost and IView: the WinForms controls that
// host one element tree. XView lays its root element out to its client area (or sizes itself to the
// element per AutoSizeElement), paints the tree, routes mouse and keyboard input to the element under
// the pointer or with focus (hot, pressed, focused states), shows element tooltips and scrolls with
// managed scroll bar controls. Mono lacks Control.DeviceDpi / LogicalToDeviceUnits, so they are
// declared here with managed equivalents. Written from the parts' callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>What a host of an element tree offers its elements.</summary>
    public interface IView
    {
        Element Element { get; }
        bool HandleElementFocus { get; }
        bool IsInputKey(Control control, Keys keyData);
    }

    /// <summary>A control with managed scroll bars over a scrollable area of ScrollSize.</summary>
    public class ScrollableControl : Control
    {
        readonly VScrollBar _vbar = new ViewVScrollBar { Visible = false, TabStop = false };
        readonly HScrollBar _hbar = new ViewHScrollBar { Visible = false, TabStop = false };

        // the view's scroll bars take no focus, as a window's own do: a click scrolls and leaves the
        // keyboard where it was (007's page headers keep their keys after the accordion is scrolled)
        sealed class ViewVScrollBar : VScrollBar { public ViewVScrollBar() => SetStyle(ControlStyles.Selectable, false); }
        sealed class ViewHScrollBar : HScrollBar { public ViewHScrollBar() => SetStyle(ControlStyles.Selectable, false); }
        ScrollBars _scrollBars = ScrollBars.None;
        BorderStyle _borderStyle = BorderStyle.None;
        Color _borderColor = Color.Empty;
        Size _scrollSize;
        Point _scrollPos;    // positive offsets
        bool _syncing;

        public ScrollableControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            _vbar.Scroll += (s, e) => OnBarScroll(ScrollBars.Vertical, e);
            _hbar.Scroll += (s, e) => OnBarScroll(ScrollBars.Horizontal, e);
            Controls.Add(_vbar);
            Controls.Add(_hbar);
        }

        internal bool IsScrollBarControl(Control c) => c == _vbar || c == _hbar;

        [DefaultValue(BorderStyle.None)]
        public virtual BorderStyle BorderStyle
        {
            get => _borderStyle;
            set { if (_borderStyle != value) { _borderStyle = value; OnScrollAreaChanged(); } }
        }

        /// <summary>Colour of a FixedSingle border (empty: the system frame colour).</summary>
        public Color BorderColor
        {
            get => _borderColor;
            set { _borderColor = value; Invalidate(); }
        }

        [DefaultValue(ScrollBars.None)]
        public virtual ScrollBars ScrollBars
        {
            get => _scrollBars;
            set { if (_scrollBars != value) { _scrollBars = value; OnScrollAreaChanged(); } }
        }

        internal int BorderWidth =>
            _borderStyle == BorderStyle.FixedSingle ? 1 : _borderStyle == BorderStyle.Fixed3D ? 2 : 0;

        /// <summary>The client area inside the border and the visible scroll bars.</summary>
        public Rectangle ScrollableRectangle
        {
            get
            {
                int b = BorderWidth;
                var r = new Rectangle(b, b, Math.Max(0, ClientSize.Width - 2 * b), Math.Max(0, ClientSize.Height - 2 * b));
                if (_vbar.Visible) r.Width = Math.Max(0, r.Width - _vbar.Width);
                if (_hbar.Visible) r.Height = Math.Max(0, r.Height - _hbar.Height);
                return r;
            }
        }

        /// <summary>Size of the whole scrollable content.</summary>
        public Size ScrollSize
        {
            get => _scrollSize;
            set { if (_scrollSize != value) { _scrollSize = value; UpdateScrollBars(); } }
        }

        /// <summary>The scroll offset as a negative point (0,0 at the top-left; set the same way).</summary>
        public Point ScrollPosition
        {
            get => new Point(-_scrollPos.X, -_scrollPos.Y);
            set => SetScrollOffset(new Point(-value.X, -value.Y), ScrollBars.Both);
        }

        internal Point ScrollOrigin => new Point(-_scrollPos.X, -_scrollPos.Y);

        void SetScrollOffset(Point p, ScrollBars which)
        {
            Rectangle r = ScrollableRectangle;
            p.X = Math.Max(0, Math.Min(p.X, Math.Max(0, _scrollSize.Width - r.Width)));
            p.Y = Math.Max(0, Math.Min(p.Y, Math.Max(0, _scrollSize.Height - r.Height)));
            if (p == _scrollPos) return;
            ScrollBars changed = (p.X != _scrollPos.X ? ScrollBars.Horizontal : 0) | (p.Y != _scrollPos.Y ? ScrollBars.Vertical : 0);
            _scrollPos = p;
            SyncBars();
            Invalidate();
            OnScroll(changed & which);
        }

        /// <summary>Called after the scroll position changed (the bars that moved).</summary>
        protected virtual void OnScroll(ScrollBars scrollBars) { }

        /// <summary>True when horizontal scrolling follows a right-to-left layout.</summary>
        protected virtual bool IsRtlScrollingSupported => false;

        void OnBarScroll(ScrollBars bar, ScrollEventArgs e)
        {
            if (_syncing) return;
            Point p = _scrollPos;
            if (bar == ScrollBars.Vertical) p.Y = e.NewValue; else p.X = e.NewValue;
            SetScrollOffset(p, bar);
        }

        /// <summary>Called when the border or scroll bar settings change.</summary>
        internal virtual void OnScrollAreaChanged()
        {
            UpdateScrollBars();
            Invalidate();
        }

        /// <summary>Shows the scroll bars the content needs and fits their ranges.</summary>
        internal void UpdateScrollBars()
        {
            int b = BorderWidth;
            Size client = new Size(Math.Max(0, ClientSize.Width - 2 * b), Math.Max(0, ClientSize.Height - 2 * b));
            bool v = false, h = false;
            for (int i = 0; i < 2; i++)
            {
                int w = client.Width - (v ? _vbar.Width : 0);
                int hh = client.Height - (h ? _hbar.Height : 0);
                v = (_scrollBars & ScrollBars.Vertical) != 0 && _scrollSize.Height > hh;
                h = (_scrollBars & ScrollBars.Horizontal) != 0 && _scrollSize.Width > w;
            }
            _syncing = true;
            try
            {
                _vbar.Visible = v;
                _hbar.Visible = h;
                _vbar.SetBounds(ClientSize.Width - b - _vbar.Width, b, _vbar.Width, Math.Max(0, client.Height - (h ? _hbar.Height : 0)));
                _hbar.SetBounds(b, ClientSize.Height - b - _hbar.Height, Math.Max(0, client.Width - (v ? _vbar.Width : 0)), _hbar.Height);
            }
            finally { _syncing = false; }
            SetScrollOffset(_scrollPos, ScrollBars.Both);
            SyncBars();
        }

        void SyncBars()
        {
            Rectangle r = ScrollableRectangle;
            _syncing = true;
            try
            {
                Sync(_vbar, _scrollSize.Height, r.Height, _scrollPos.Y);
                Sync(_hbar, _scrollSize.Width, r.Width, _scrollPos.X);
            }
            finally { _syncing = false; }
        }

        static void Sync(ScrollBar bar, int total, int page, int pos)
        {
            bar.Minimum = 0;
            bar.Maximum = Math.Max(0, total - 1);
            bar.LargeChange = Math.Max(1, page);
            bar.SmallChange = Math.Max(1, Math.Min(20, page / 10 + 1));
            bar.Value = Math.Max(0, Math.Min(pos, Math.Max(0, bar.Maximum - bar.LargeChange + 1)));
        }

        ScrollBar Bar(int bar) => bar == 1 ? (ScrollBar)_vbar : _hbar;

        /// <summary>Scroll position of a bar (0 horizontal, 1 vertical).</summary>
        public int GetScrollPos(int bar) => bar == 1 ? _scrollPos.Y : _scrollPos.X;

        public void SetScrollPos(int bar, int pos)
        {
            Point p = _scrollPos;
            if (bar == 1) p.Y = pos; else p.X = pos;
            SetScrollOffset(p, bar == 1 ? ScrollBars.Vertical : ScrollBars.Horizontal);
        }

        /// <summary>The position of a bar while its thumb is dragged (the bars scroll live, so the position).</summary>
        public int GetTrackPos(int bar) => Bar(bar).Value;

        /// <summary>True while a scroll bar thumb is being dragged.</summary>
        public bool ScrollTrack { get; set; }

        /// <summary>Handles a scroll message (WM_VSCROLL/WM_HSCROLL); the managed bars scroll directly.</summary>
        protected virtual void HandleScrollMessage(Message m) { }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBars();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e is HandledMouseEventArgs h && h.Handled) return;
            int step = System.Windows.Forms.SystemInformation.MouseWheelScrollLines * 16 * e.Delta / 120;
            if (_vbar.Visible) SetScrollOffset(new Point(_scrollPos.X, _scrollPos.Y - step), ScrollBars.Vertical);
            else if (_hbar.Visible) SetScrollOffset(new Point(_scrollPos.X - step, _scrollPos.Y), ScrollBars.Horizontal);
        }

        protected void PaintBorder(Graphics g)
        {
            var r = new Rectangle(Point.Empty, ClientSize);
            if (_borderStyle == BorderStyle.FixedSingle)
                using (var pen = new Pen(_borderColor.IsEmpty ? SystemColors.ControlDark : _borderColor))
                    g.DrawRectangle(pen, 0, 0, r.Width - 1, r.Height - 1);
            else if (_borderStyle == BorderStyle.Fixed3D)
                ControlPaint.DrawBorder3D(g, r, Border3DStyle.Sunken);
        }

        static int _screenDpi;

        /// <summary>The monitor DPI (Mono's Control lacks DeviceDpi): the screen's horizontal DPI.</summary>
        public new int DeviceDpi
        {
            get
            {
                if (_screenDpi == 0)
                {
                    try
                    {
                        using (var g = Graphics.FromHwnd(IntPtr.Zero)) _screenDpi = (int)Math.Round(g.DpiX);
                    }
                    catch (Exception ex) when (ex is ArgumentException || ex is OutOfMemoryException || ex is NotSupportedException)
                    {
                        _screenDpi = 96;
                    }
                }
                return _screenDpi;
            }
        }

        public int GetDeviceDpi() => DeviceDpi;

        public new int LogicalToDeviceUnits(int value) => (int)Math.Round(value * DeviceDpi / 96.0);

        public new Size LogicalToDeviceUnits(Size value) => new Size(LogicalToDeviceUnits(value.Width), LogicalToDeviceUnits(value.Height));

        public Thickness LogicalToDeviceUnits(int left, int top, int right, int bottom) =>
            new Thickness(LogicalToDeviceUnits(left), LogicalToDeviceUnits(top), LogicalToDeviceUnits(right), LogicalToDeviceUnits(bottom));
    }

    /// <summary>A control showing one element tree.</summary>
    public class XView : ScrollableControl, IView
    {
        Element _element;
        Element _focused, _hot, _captured;
        readonly List<Element> _hover = new List<Element>();
        AutoSizeElement _autoSize = AutoSizeElement.None;
        bool _layoutPending = true, _inLayout;
        int _updateCount;
        ToolTip _toolTip;
        string _toolTipShown;
        Point _downPoint;
        bool _pressedBefore;    // the captured element's pressed state before the view pressed it
        bool _pressOwned;       // the captured element set its pressed state itself on the press

        public XView()
        {
            TabStop = true;
            ShowToolTips = true;
        }

        // ================================================================ root element
        /// <summary>The root element.</summary>
        public Element Element
        {
            get => _element;
            set
            {
                if (_element == value) return;
                if (_element != null) { SetHot(null); OnElementRemoved(_element); _element._view = null; }    // a removed tree is left cold
                _element = value;
                if (_element != null)
                {
                    _element._view = this;
                    _element.NotifyRightToLeft();
                }
                RequestLayout();
            }
        }

        /// <summary>Which dimensions of the control follow the root element's size.</summary>
        public AutoSizeElement AutoSizeElement
        {
            get => _autoSize;
            set { _autoSize = value; RequestLayout(); }
        }

        // A dimension the control's Dock fixes cannot follow the element: there the element takes
        // the control's size.
        bool AutoW => SizesW && Dock != DockStyle.Fill && Dock != DockStyle.Top && Dock != DockStyle.Bottom;
        // Vertical leaves the control's size alone: the element grows to its content vertically and
        // the view scrolls it (014's font list).
        bool AutoH => SizesH && Dock != DockStyle.Fill && Dock != DockStyle.Left && Dock != DockStyle.Right;

        bool SizesW => _autoSize == AutoSizeElement.Width || _autoSize == AutoSizeElement.Both
            || _autoSize == AutoSizeElement.HorizontalAndVertical || _autoSize == AutoSizeElement.Desired;
        bool SizesH => _autoSize == AutoSizeElement.Height || _autoSize == AutoSizeElement.Both
            || _autoSize == AutoSizeElement.HorizontalAndVertical || _autoSize == AutoSizeElement.Desired;

        /// <summary>When true the view moves the focus between focusable elements with Tab.</summary>
        public bool HandleElementFocus { get; set; }

        public bool ShowToolTips { get; set; }

        public TextRenderingHint TextRenderingHint { get; set; } = TextRenderingHint.SystemDefault;

        /// <summary>The tooltip settings the view shows element tooltips with.</summary>
        public TooltipSettings EffectiveTooltip { get; } = new TooltipSettings();
        public TooltipSettings InnerTooltip => EffectiveTooltip;

        /// <summary>A rich tooltip used by the callers instead of the plain one.</summary>
        public C1.Win.SuperTooltip.C1SuperTooltipBase SuperTooltip { get; set; }

        /// <summary>Theme settings of the scroll bars.</summary>
        public ScrollBarsTheme ThemeScrollBars { get; } = new ScrollBarsTheme();

        public void BeginUpdate() => _updateCount++;

        public void EndUpdate()
        {
            if (_updateCount > 0 && --_updateCount == 0) RequestLayout();
        }

        // ================================================================ layout
        internal void RequestLayout()
        {
            _layoutPending = true;
            if (_updateCount == 0 && !_inLayout) Invalidate();
        }

        internal override void OnScrollAreaChanged()
        {
            base.OnScrollAreaChanged();
            RequestLayout();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RequestLayout();
            SizeToolStripHost();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            SizeToolStripHost();
        }


        // .NET's ToolStripControlHost follows its control's size, Mono's does not: a view shown on a
        // drop-down sizes its host item
        void SizeToolStripHost()
        {
            if (Parent is ToolStrip strip)
                foreach (ToolStripItem item in strip.Items)
                    if (item is ToolStripControlHost host && host.Control == this)
                    {
                        if (host.Size != Size) host.Size = Size;
                        if (Location != host.Bounds.Location) Location = host.Bounds.Location;
                    }
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            _element?.NotifyRightToLeft();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (_element != null) { _element.SetDirty(); Invalidate(); }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            _element?.SetDirty();
            // every element measures its text again with the new font; hosted controls take it as when placed
            MarkDirty(_element);
            foreach (var h in _hosts.ToArray()) h.ApplyStyle();
        }

        static void MarkDirty(Element e)
        {
            if (e == null) return;
            e.SetDirty(true, false);
            if (e.HasChildren)
                foreach (Element c in e.Children) MarkDirty(c);
        }

        /// <summary>Lays the tree out now if it needs it.</summary>
        internal void EnsureLayout(Graphics g)
        {
            if (_element == null || _inLayout || _updateCount > 0) return;
            if (!_layoutPending && !_element.IsDirty) return;
            _inLayout = true;
            try
            {
                for (int pass = 0; pass < 3; pass++)
                {
                    Rectangle avail = ScrollableRectangle;
                    bool scrollV = (ScrollBars & ScrollBars.Vertical) != 0, scrollH = (ScrollBars & ScrollBars.Horizontal) != 0;
                    if (!AutoW && !(scrollH && _element.AutoWidth) && _element.Width != avail.Width) _element.Width = avail.Width;
                    if (!AutoH && !(scrollV && _element.AutoHeight) && _element.Height != avail.Height) _element.Height = avail.Height;
                    _element.Layout(g);
                    _element.Location = avail.Location;
                    if (AutoW || AutoH)
                    {
                        int b = 2 * BorderWidth;
                        Size want = new Size(AutoW ? _element.Width + b : Width, AutoH ? _element.Height + b : Height);
                        if (want != Size)
                        {
                            if (Dock == DockStyle.Fill && Parent is XViewHost host)
                            {
                                // a view filling its host: the host follows the element when it auto-sizes
                                if (host.AutoSize && host.ClientSize != want) { host.ClientSize = want; continue; }
                            }
                            else if (Dock == DockStyle.None)
                            {
                                Size = want;
                                continue;
                            }
                        }
                    }
                    Size old = ScrollableRectangle.Size;
                    ScrollSize = _element.Size;
                    // a host resized during the pass (013's auto-size editor) asks for a pass at its new size
                    if (ScrollableRectangle.Size == old && old == avail.Size) break;
                }
                _layoutPending = false;
            }
            finally { _inLayout = false; }
            CheckDetached();
        }

        /// <summary>Lays out and returns the root element's size plus border; a dimension the view sizes
        /// to but its Dock fixes is the size of the element's content (015's drop-downs, 013's auto-size editor).</summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (_element == null) return base.GetPreferredSize(proposedSize);
            int b = 2 * BorderWidth;
            using (var g = CreateGraphics())
            {
                EnsureLayout(g);
                bool w = SizesW && !AutoW, h = SizesH && !AutoH;
                // asked during a pass, by a host the pass resized (013's editor sets its own width)
                if ((w || h) && (_inLayout || _updateCount > 0))
                    return new Size(w ? Width : _element.Width + b, h ? Height : _element.Height + b);
                if (w || h)
                {
                    bool aw = _element.AutoWidth, ah = _element.AutoHeight;
                    _element.AutoWidth |= w;
                    _element.AutoHeight |= h;
                    MarkDirty(_element);    // children stretched to the view measure their content again
                    _element.Layout(g);
                    Size content = _element.Size;
                    _element.AutoWidth = aw;
                    _element.AutoHeight = ah;
                    RequestLayout();
                    EnsureLayout(g);
                    return new Size(content.Width + b, content.Height + b);
                }
            }
            return new Size(_element.Width + b, _element.Height + b);
        }

        // ================================================================ hosted controls
        readonly List<ControlHostElement> _hosts = new List<ControlHostElement>();

        internal void RegisterHost(ControlHostElement e)
        {
            if (!_hosts.Contains(e)) _hosts.Add(e);
        }

        internal void UnregisterHost(ControlHostElement e) => _hosts.Remove(e);

        void UpdateHosts()
        {
            foreach (var h in _hosts.ToArray())
            {
                if (h.HostView != this) { h.Detach(); _hosts.Remove(h); }
                else h.UpdateControlBounds();
            }
        }

        /// <summary>Re-places hosted controls after an element scrolled its content.</summary>
        internal void UpdateHostsLater()
        {
            if (IsHandleCreated) BeginInvoke((MethodInvoker)UpdateHosts);
        }

        protected override void OnScroll(ScrollBars scrollBars)
        {
            base.OnScroll(scrollBars);
            UpdateHosts();
        }

        /// <summary>Moves the focus to the next (or previous) focusable element; false at the end.</summary>
        internal bool MoveElementFocus(bool forward)
        {
            if (!HandleElementFocus) return false;
            var next = GetNextElement(_focused, forward, false, true, false);
            if (next == null) return false;
            next.Focus();   // a cancelled validation keeps the focus where it is
            return true;
        }

        // ================================================================ paint
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.TextRenderingHint = TextRenderingHint;
            EnsureLayout(g);
            CheckDetached();
            UpdateHosts();
            if (_element != null && _element.Visible)
            {
                var state = g.Save();
                g.SetClip(ScrollableRectangle, System.Drawing.Drawing2D.CombineMode.Intersect);
                _element.Render(g, _element.ViewBounds);
                g.Restore(state);
            }
            PaintBorder(g);
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            using (var br = new SolidBrush(BackColor.A == 0 && Parent != null ? Parent.BackColor : BackColor))
                e.Graphics.FillRectangle(br, ClientRectangle);
        }

        // ================================================================ geometry
        /// <summary>An element's bounds in client coordinates.</summary>
        public Rectangle GetBounds(Element element)
        {
            if (element == null) return Rectangle.Empty;
            if (_layoutPending || (_element != null && _element.IsDirty))
                using (var g = CreateGraphics()) EnsureLayout(g);
            return element.ViewBounds;
        }

        /// <summary>An element's bounds in client coordinates, optionally without the scroll offset and
        /// clipped to the scrollable area.</summary>
        public Rectangle GetBounds(Element element, bool scrolled, bool clip)
        {
            Rectangle r = GetBounds(element);
            if (!scrolled) r.Offset(-ScrollOrigin.X, -ScrollOrigin.Y);
            if (clip) r.Intersect(ScrollableRectangle);
            return r;
        }

        /// <summary>Scrolls so the element is fully visible (its top-left first).</summary>
        public void ScrollIntoView(Element element)
        {
            if (element == null) return;
            Rectangle r = GetBounds(element);
            Rectangle view = ScrollableRectangle;
            Point pos = ScrollPosition;
            int dx = 0, dy = 0;
            if (r.Right > view.Right) dx = r.Right - view.Right;
            if (r.Left - dx < view.Left) dx = r.Left - view.Left;
            if (r.Bottom > view.Bottom) dy = r.Bottom - view.Bottom;
            if (r.Top - dy < view.Top) dy = r.Top - view.Top;
            if (dx != 0 || dy != 0) ScrollPosition = new Point(pos.X - dx, pos.Y - dy);
        }

        /// <summary>The element under the mouse pointer.</summary>
        public Element HitTest() => HitTest(PointToClient(MousePosition));

        /// <summary>The deepest hit-testable element under a client point.</summary>
        public Element HitTest(Point pt)
        {
            if (_element == null || !_element.Visible) return null;
            if (_layoutPending || _element.IsDirty)
                using (var g = CreateGraphics()) EnsureLayout(g);
            if (!ScrollableRectangle.Contains(pt)) return null;
            return _element.HitTest(pt);
        }

        // ================================================================ focus
        public Element FocusedElement => _focused;
        bool _validating;

        /// <summary>Moves the focus to an element (null: no element).</summary>
        public void Focus(Element element)
        {
            if (element == null) { SetFocusedElement(null); return; }
            element.Focus();
        }

        /// <summary>Makes an element the focused one; with focusControl the view takes the keyboard focus too
        /// (without it, a control the element hosts keeps it).</summary>
        public void FocusElement(Element element, bool focusControl)
        {
            if (focusControl && !Focused && CanFocus) Focus();
            SetFocusedElement(element);
        }

        internal void SetFocusedElement(Element e)
        {
            if (_focused == e || _validating) return;
            Element old = _focused;
            if (old != null && e != null)
            {
                // leaving an element for another validates (and so commits) it; a cancel keeps the focus
                // on it, and gives the keyboard back to the control it hosts
                var ce = new CancelEventArgs();
                _validating = true;
                try { old.OnValidating(ce); }
                finally { _validating = false; }
                if (ce.Cancel)
                {
                    var h = _hosts.Find(x => (x == old || x.IsChildOf(old)) && x.Control != null && x.Control.CanFocus);
                    if (h != null && !h.Control.Focused) h.Control.Focus();
                    return;
                }
            }
            _focused = e;
            if (old != null)
            {
                old.SetFlags(Element.ElementFlags.Focused, false);
                old.OnLostFocus(EventArgs.Empty);
            }
            if (e != null)
            {
                e.SetFlags(Element.ElementFlags.Focused, true);
                e.OnGotFocus(EventArgs.Empty);
            }
        }

        /// <summary>An element left the tree; the view lets go of it once the tree has settled (a
        /// panel that rebuilds its children re-adds them during its layout).</summary>
        internal void OnElementRemoved(Element e)
        {
            _checkDetached = true;
        }

        bool _checkDetached;

        /// <summary>Drops the focused, hot, captured and hosting references to elements no longer shown here.</summary>
        void CheckDetached()
        {
            if (!_checkDetached) return;
            _checkDetached = false;
            if (_focused != null && _focused.HostView != this) SetFocusedElement(null);
            if (_hot != null && _hot.HostView != this) { _hot.IsHot = false; _hot = null; }
            if (_captured != null && _captured.HostView != this) _captured = null;
            foreach (var x in _hover.ToArray())
                if (x.HostView != this) { x.IsHot = false; _hover.Remove(x); }
            foreach (var h in _hosts.ToArray())
                if (h.HostView != this) { h.Detach(); _hosts.Remove(h); }
        }

        /// <summary>The next focusable element after (or before) element in tree order; with wrap the
        /// search continues from the other end.</summary>
        /// <remarks>With nested (as 007's accordion asks: a header, its close button, then the next
        /// header) the search keeps to a focus scope: with visibleOnly, the focusable elements of the
        /// nearest focusable ancestor of element (else element itself), null past them; without, the
        /// visible focusable elements outside element's own subtree.</remarks>
        protected virtual Element GetNextElement(Element element, bool forward, bool nested, bool visibleOnly, bool wrap)
        {
            if (nested && element != null)
            {
                var scope = element.Parent;
                while (scope != null && !scope.Focusable) scope = scope.Parent;
                scope = scope ?? element;
                var order = new List<Element>();
                Collect(visibleOnly ? scope : _element, order, true);
                if (!visibleOnly)
                {
                    var inside = new List<Element>();
                    CollectAll(element, inside);
                    order.RemoveAll(x => x != element && inside.Contains(x));
                }
                int at = order.IndexOf(element);
                int next = at < 0 ? (forward ? 0 : order.Count - 1) : at + (forward ? 1 : -1);
                if (next >= 0 && next < order.Count && order[next] != element) return order[next];
                return wrap && !visibleOnly && order.Count > 0 ? order[forward ? 0 : order.Count - 1] : null;
            }
            var list = new List<Element>();
            Collect(_element, list, visibleOnly);
            if (list.Count == 0) return null;
            int i = element == null ? -1 : list.IndexOf(element);
            if (i < 0 && element != null)
            {
                // An element that cannot take focus itself: start from its position in tree order.
                var all = new List<Element>();
                CollectAll(_element, all);
                int at = all.IndexOf(element);
                foreach (var x in list)
                {
                    int xi = all.IndexOf(x);
                    if (forward ? xi > at : xi < at) { if (forward) return x; i = list.IndexOf(x); }
                }
                if (!forward && i >= 0) return list[i];
                return wrap ? (forward ? list[0] : list[list.Count - 1]) : null;
            }
            int n = forward ? i + 1 : (i < 0 ? list.Count - 1 : i - 1);
            if (n >= 0 && n < list.Count) return list[n];
            return wrap ? (forward ? list[0] : list[list.Count - 1]) : null;
        }

        static void Collect(Element e, List<Element> list, bool visibleOnly)
        {
            if (e == null || (visibleOnly && !e.Visible) || !e.Enabled) return;
            if (e.Focusable) list.Add(e);
            if (e.HasChildren)
                foreach (Element c in e.Children) if (c != null) Collect(c, list, visibleOnly);
        }

        static void CollectAll(Element e, List<Element> list)
        {
            if (e == null) return;
            list.Add(e);
            if (e.HasChildren)
                foreach (Element c in e.Children) if (c != null) CollectAll(c, list);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            _focused?.Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            _focused?.Invalidate();
        }

        // ================================================================ keyboard
        public bool IsInputKey(Control control, Keys keyData)
        {
            if (_focused != null && _focused.IsInputKey(keyData)) return true;
            Keys k = keyData & Keys.KeyCode;
            if (k == Keys.Up || k == Keys.Down || k == Keys.Left || k == Keys.Right) return _focused != null;
            return false;
        }

        protected override bool IsInputKey(Keys keyData) => IsInputKey(this, keyData) || base.IsInputKey(keyData);

        /// <summary>Asks IsInputKey once per key press, in the preview, as .NET does (Mono's message
        /// pre-processing otherwise asks it twice, which repeats what an overriding control does there).</summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (!e.IsInputKey && IsInputKey(e.KeyData)) e.IsInputKey = true;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if ((keyData & Keys.KeyCode) == Keys.Tab && (keyData & (Keys.Control | Keys.Alt)) == 0
                && MoveElementFocus((keyData & Keys.Shift) == 0))
                return true;
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            for (Element el = _focused; el != null && !e.Handled; el = el.Parent) el.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            for (Element el = _focused; el != null && !e.Handled; el = el.Parent) el.OnKeyUp(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            for (Element el = _focused; el != null && !e.Handled; el = el.Parent) el.OnKeyPress(e);
        }

        // ================================================================ mouse
        /// <summary>The element that has the mouse captured (between mouse down and up).</summary>
        public Element CapturedElement
        {
            get => _captured;
            set => _captured = value;
        }

        /// <summary>The element under the mouse.</summary>
        public Element HoveredElement => _hot;

        static Element Enabled(Element e)
        {
            while (e != null && !e.IsEnabled) e = e.Parent;
            return e;
        }

        void SetHot(Element hot)
        {
            if (_hot != hot)
            {
                Element old = _hot;
                _hot = hot;
                if (old != null && old.HostView == this)
                {
                    if (_captured != old && !(hot != null && hot.IsChildOf(old))) old.IsHot = false;
                    old.OnMouseLeave(EventArgs.Empty);
                }
                if (hot != null)
                {
                    if (_captured == null || _captured == hot) hot.IsHot = true;
                    hot.OnMouseEnter(EventArgs.Empty);
                }
                UpdateToolTip();
            }
            // hover chain: the hot element and its ancestors, which count as hot while the mouse is
            // over any of their descendants (007's page header)
            var chain = new List<Element>();
            for (Element e = hot; e != null; e = e.Parent) chain.Add(e);
            foreach (var e in _hover.ToArray())
                if (!chain.Contains(e))
                {
                    _hover.Remove(e);
                    if (_captured != e && e.HostView == this) e.IsHot = false;
                    e.OnMouseLeaveHover(EventArgs.Empty);
                }
            for (int i = chain.Count - 1; i >= 0; i--)
                if (!_hover.Contains(chain[i]))
                {
                    _hover.Add(chain[i]);
                    if (_captured == null && chain[i] != hot) chain[i].IsHot = true;
                    chain[i].OnMouseEnterHover(EventArgs.Empty);
                }
        }

        /// <summary>Re-evaluates the hot element at the current mouse position.</summary>
        public void CheckHover()
        {
            if (!IsHandleCreated) return;
            Point p = PointToClient(MousePosition);
            SetHot(ClientRectangle.Contains(p) ? Enabled(HitTest(p)) : null);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Element hit = Enabled(HitTest(e.Location));
            if (_captured != null)
            {
                bool over = hit != null && (hit == _captured || hit.IsChildOf(_captured));
                _captured.IsHot = over;
                _captured.OnMouseMove(e);
                SetHot(hit);
                return;
            }
            SetHot(hit);
            hit?.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (_captured == null) SetHot(null);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (CanFocus && !Focused) Focus();
            Element hit = Enabled(HitTest(e.Location));
            SetHot(hit);
            if (hit == null) return;
            for (Element f = hit; f != null; f = f.Parent)
                if (f.Focusable && f.IsEnabled) { f.Focus(); break; }
            _captured = hit;
            _downPoint = e.Location;
            Capture = true;
            _pressedBefore = hit.IsPressed;
            if (e.Button == MouseButtons.Left) hit.IsPressed = true;
            hit.PressedSet = false;
            hit.OnMouseDown(e);
            _pressOwned = hit.PressedSet;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Element target = _captured;
            _captured = null;
            Capture = false;
            if (target == null) return;
            Element hit = Enabled(HitTest(e.Location));
            bool over = hit != null && (hit == target || hit.IsChildOf(target));
            bool wasPressed = target.IsPressed, clicked = false;
            EventHandler onClick = (s, a) => clicked = true;
            target.Click += onClick;
            target.PressedSet = false;
            target.OnMouseUp(e);    // the element still sees itself pressed (a click counts only while pressed)
            target.Click -= onClick;
            // the press is undone (a toggle keeps its state) unless the element set its pressed state
            // itself on the press or release (009's list items stay selected), and an element that
            // raised its click on mouse up itself (009's operator buttons) is not clicked again
            if (!_pressOwned && !target.PressedSet) target.IsPressed = _pressedBefore;
            if (over && wasPressed && !clicked && e.Button == MouseButtons.Left && target.HostView == this && target.IsEnabled)
                target.PerformClickInternal();
            else if (!over)
                target.OnMouseLostCapture(e);
            SetHot(target.HostView == this ? hit : null);    // a click that took the element out of the view (a menu item closing its drop-down) leaves it cold
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            if (!Capture && _captured != null)
            {
                var c = _captured;
                _captured = null;
                c.IsPressed = _pressedBefore;
                c.OnMouseLostCapture(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Element hit = Enabled(HitTest(e.Location));
            Element parent = hit?.Parent;
            hit?.OnDoubleClick(EventArgs.Empty);
            // an element the double-click replaced (013's chip turned into its edit box) hands the
            // coming mouse up to its former parent, laid out anew
            if (hit != null && _captured == hit && hit.HostView != this && parent?.HostView == this)
            {
                _captured = parent;
                _pressedBefore = parent.IsPressed;
                _pressOwned = false;
                using (var g = CreateGraphics()) EnsureLayout(g);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            for (Element el = Enabled(HitTest(e.Location)); el != null; el = el.Parent)
                if (el.OnMouseWheel(e))
                {
                    if (e is HandledMouseEventArgs h) h.Handled = true;
                    Invalidate();
                    return;
                }
            base.OnMouseWheel(e);
            CheckHover();
        }

        // ================================================================ tooltips
        /// <summary>Shows the tooltip of the element under the mouse (its own or its nearest ancestor's).</summary>
        public void UpdateToolTip()
        {
            string text = null;
            if (ShowToolTips)
                for (Element e = _hot; e != null && string.IsNullOrEmpty(text); e = e.Parent)
                    text = e is IToolTipElement t ? t.ToolTipText : e.ToolTipText;
            if (text == _toolTipShown) return;
            _toolTipShown = text;
            if (_toolTip == null)
            {
                if (string.IsNullOrEmpty(text)) return;
                _toolTip = new ToolTip();
            }
            _toolTip.IsBalloon = EffectiveTooltip.IsBalloon;
            _toolTip.SetToolTip(this, text ?? "");
        }

        public void HideToolTip()
        {
            _toolTipShown = null;
            _toolTip?.SetToolTip(this, "");
            SuperTooltip?.Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _toolTip?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Look of the tooltips an XView shows.</summary>
    public class TooltipSettings
    {
        public Color ForeColor { get; set; } = SystemColors.InfoText;
        public Color BackColor { get; set; } = SystemColors.Info;
        public Color BorderColor { get; set; } = SystemColors.WindowFrame;
        public C1.Win.SuperTooltip.BackgroundGradient BackgroundGradient { get; set; }
        public bool RoundedCorners { get; set; }
        public bool IsBalloon { get; set; }
    }

    /// <summary>Theme settings for the scroll bars of an XView (kept until reset).</summary>
    public class ScrollBarsTheme
    {
        public object Theme { get; private set; }
        public string Path { get; private set; }

        public void ApplyScrollBarsStyle(object theme, string path)
        {
            Theme = theme;
            Path = path;
        }

        public void ResetScrollBarsStyle()
        {
            Theme = null;
            Path = null;
        }
    }

    /// <summary>A control hosting an XView (filling it) that shows one element tree.</summary>
    public class XViewHost : Control
    {
        XView _view;

        public XViewHost()
        {
            SetStyle(ControlStyles.Selectable, false);
        }

        public XView XView => _view;

        /// <summary>Creates the hosted view (a plain XView when null is given) and docks it.</summary>
        protected void InitializeComponent(XView view)
        {
            if (_view != null) Controls.Remove(_view);
            _view = view ?? new XView();
            _view.Dock = DockStyle.Fill;
            Controls.Add(_view);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            _view?.Focus();
        }

        /// <summary>The size the hosted view wants.</summary>
        public override Size GetPreferredSize(Size proposedSize) =>
            _view != null ? _view.GetPreferredSize(proposedSize) : base.GetPreferredSize(proposedSize);
    }
}
