// Stand-in for C1.Framework.Element and ElementList: the node of the retained element tree hosted by an
// XView. An element has a style, bounds relative to its parent, children, and hot/pressed/focused
// states; it lays itself out (LayoutChildren, SizeToContent, AlignChildren), paints background, border,
// content and children (Render, RenderContent) and receives the input the XView routes to it.
// Written from the parts' callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Framework
{
    public class Element : C1.Win.Accessibility.ISupportUia
    {
        /// <summary>State and option bits of an element. Names used by different callers for the same
        /// bit share its value (IsHot = Hot ...); Disabled is kept as the complement of Enabled.</summary>
        [Flags]
        public enum ElementFlags
        {
            None = 0,
            IsDirty = 1 << 0,
            Visible = 1 << 1,
            Enabled = 1 << 2,
            IsEnabled = Enabled,
            AutoWidth = 1 << 3,
            AutoHeight = 1 << 4,
            Height = AutoHeight,
            Flag4 = AutoHeight,
            Hot = 1 << 5,
            IsHot = Hot,
            Pressed = 1 << 6,
            IsPressed = Pressed,
            HitTestable = 1 << 7,
            Focusable = 1 << 8,
            Focused = 1 << 9,
            ShowFocusRectangle = 1 << 10,
            Horizontal = 1 << 11,
            Updating = 1 << 12,
            RightToLeft = 1 << 13,
            Selectable = 1 << 14,
            Measured = 1 << 15,
            Disabled = 1 << 16,
            Captured = 1 << 17,
            DesiredSizeValid = 1 << 18,
            HitTestHostAware = 1 << 19,
            LayoutSuspended = 1 << 20,
            StyleOver = 1 << 21,
            RightToLeftSet = 1 << 22,
        }

        /// <summary>System metrics for elements. Mono lacks the per-DPI metrics of
        /// System.Windows.Forms.SystemInformation, so this class (found first by element code) gives
        /// them scaled from the 96-DPI values, and hands the other metrics on.</summary>
        protected static class SystemInformation
        {
            static int Scale(int value, int dpi) => dpi <= 0 ? value : (int)Math.Round(value * dpi / 96.0);

            public static int GetVerticalScrollBarWidthForDpi(int dpi) =>
                Scale(System.Windows.Forms.SystemInformation.VerticalScrollBarWidth, dpi);
            public static int GetHorizontalScrollBarHeightForDpi(int dpi) =>
                Scale(System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight, dpi);
            public static int VerticalScrollBarWidth => System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
            public static int HorizontalScrollBarHeight => System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight;
            public static Size Border3DSize => System.Windows.Forms.SystemInformation.Border3DSize;
            public static Size BorderSize => System.Windows.Forms.SystemInformation.BorderSize;
            public static Size DoubleClickSize => System.Windows.Forms.SystemInformation.DoubleClickSize;
            public static int DoubleClickTime => System.Windows.Forms.SystemInformation.DoubleClickTime;
            public static bool HighContrast => System.Windows.Forms.SystemInformation.HighContrast;
            public static Size MaxWindowTrackSize => System.Windows.Forms.SystemInformation.MaxWindowTrackSize;
            public static int MouseWheelScrollLines => System.Windows.Forms.SystemInformation.MouseWheelScrollLines;
            public static int KeyboardDelay => System.Windows.Forms.SystemInformation.KeyboardDelay;
        }

        ElementFlags _flags = ElementFlags.IsDirty | ElementFlags.Visible | ElementFlags.Enabled
            | ElementFlags.AutoWidth | ElementFlags.AutoHeight | ElementFlags.ShowFocusRectangle | ElementFlags.Selectable;
        Element _parent;
        ElementList _children;
        Style _style;
        Rectangle _bounds;
        Style _renderStyle;
        internal XView _view;       // set on the root element of an XView
        internal bool _arranging;   // bounds were given by the parent: size is fixed for this pass
        Size _declared;             // a fixed size a parent's SetBounds placed smaller (0: none), see SetBounds
        protected string _toolTipText;

        public Element() { }

        public Element(Style style) { Style = style; }

        // ================================================================ events
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event EventHandler GotFocus;
        public event EventHandler LostFocus;
        public event EventHandler EnabledChanged;
        public event EventHandler<C1.Win.Util.BoundsChangedEventArgs> BoundsChanged;

        // ================================================================ tree
        public Element Parent => _parent;

        internal void SetParentInternal(Element parent)
        {
            if (_parent == parent) return;
            _parent = parent;
            _renderStyle = null;
            SetDirty();
        }

        public ElementList Children => _children ?? (_children = new ElementList(this));

        /// <summary>Moves the element under another parent (null: detaches it from its parent).</summary>
        public void SetParent(Element parent)
        {
            if (_parent == parent) return;
            _parent?.Children.Remove(this);
            if (parent != null) parent.Children.Add(this);
        }

        public bool HasChildren => _children != null && _children.Count > 0;

        /// <summary>The first ancestor (or this element) of the given type.</summary>
        public Element GetParentOfType(Type type)
        {
            for (Element e = _parent; e != null; e = e._parent)
                if (type.IsInstanceOfType(e)) return e;
            return null;
        }

        public T GetParent<T>() where T : class
        {
            for (Element e = _parent; e != null; e = e._parent)
                if (e is T t) return t;
            return null;
        }

        public bool IsChildOf(Element ancestor)
        {
            for (Element e = _parent; e != null; e = e._parent)
                if (e == ancestor) return true;
            return false;
        }

        internal Element Root
        {
            get
            {
                Element e = this;
                while (e._parent != null) e = e._parent;
                return e;
            }
        }

        /// <summary>The XView this element's tree is shown in.</summary>
        public XView HostView => Root._view;

        /// <summary>The control this element's tree is shown in.</summary>
        public Control HostControl => HostView;

        /// <summary>Removes all children (and theirs) from the tree.</summary>
        public void DisposeElements()
        {
            if (_children == null) return;
            foreach (Element c in _children.ToArray())
            {
                if (c == null) continue;
                c.DisposeElements();
                c.FinalizeUI();
            }
            _children.Clear();
        }

        /// <summary>Called after children were added or removed.</summary>
        internal virtual void OnChildrenChanged() { }

        /// <summary>Called when the element leaves the UI for good.</summary>
        protected virtual void FinalizeUI() { }

        // ================================================================ flags
        public bool GetFlags(ElementFlags flags) => (_flags & flags) == flags;

        /// <summary>Sets or clears bits; true when the state changed. A change of a state bit (hot,
        /// pressed, enabled, focused) calls OnStateChanged with the previous flags and repaints.</summary>
        public bool SetFlags(ElementFlags flags, bool value) => SetFlags(flags, value, true);

        public bool SetFlags(ElementFlags flags, bool value, bool notify)
        {
            ElementFlags old = _flags;
            ElementFlags nf = value ? (old | flags) : (old & ~flags);
            if ((flags & ElementFlags.Enabled) != 0)
                nf = (nf & ElementFlags.Enabled) != 0 ? nf & ~ElementFlags.Disabled : nf | ElementFlags.Disabled;
            if ((flags & ElementFlags.Disabled) != 0)
                nf = (nf & ElementFlags.Disabled) != 0 ? nf & ~ElementFlags.Enabled : nf | ElementFlags.Enabled;
            if (nf == old) return false;
            _flags = nf;
            const ElementFlags state = ElementFlags.Hot | ElementFlags.Pressed | ElementFlags.Enabled | ElementFlags.Focused | ElementFlags.Disabled;
            if (((old ^ nf) & state) != 0)
            {
                _renderStyle = null;
                if (notify) OnStateChanged(old);
                Invalidate();
            }
            if (((old ^ nf) & (ElementFlags.AutoWidth | ElementFlags.AutoHeight | ElementFlags.Visible | ElementFlags.Horizontal)) != 0 && notify)
                SetDirty();
            return true;
        }

        /// <summary>Called after a state bit changed; flags are the previous flags.</summary>
        protected virtual void OnStateChanged(ElementFlags flags) { }

        // ================================================================ state
        public bool Visible
        {
            get => GetFlags(ElementFlags.Visible);
            set
            {
                if (SetFlags(ElementFlags.Visible, value, false))
                {
                    _parent?.SetDirty();
                    SetDirty();
                }
            }
        }

        /// <summary>Visible, and all ancestors visible.</summary>
        public bool IsVisible
        {
            get
            {
                for (Element e = this; e != null; e = e._parent)
                    if (!e.Visible) return false;
                return true;
            }
        }

        public bool Enabled
        {
            get => GetFlags(ElementFlags.Enabled);
            set
            {
                bool was = IsEnabled;
                if (SetFlags(ElementFlags.Enabled, value))
                {
                    if (!value && ContainsFocus) HostView?.SetFocusedElement(null);
                    if (was != IsEnabled) RaiseEnabledChanged();
                }
            }
        }

        void RaiseEnabledChanged()
        {
            EnabledChanged?.Invoke(this, EventArgs.Empty);
            if (_children != null)
                foreach (Element c in _children) { if (c == null) continue; c._renderStyle = null; c.RaiseEnabledChanged(); }
        }

        /// <summary>Enabled, and all ancestors (and the host control) enabled.</summary>
        public virtual bool IsEnabled
        {
            get
            {
                for (Element e = this; e != null; e = e._parent)
                    if (!e.Enabled) return false;
                var v = HostView;
                return v == null || v.Enabled;
            }
        }

        public bool IsHot
        {
            get => GetFlags(ElementFlags.Hot);
            set => SetFlags(ElementFlags.Hot, value);
        }

        public bool IsPressed
        {
            get => GetFlags(ElementFlags.Pressed);
            set { PressedSet = true; SetFlags(ElementFlags.Pressed, value); }
        }

        // the element set its pressed state in a mouse handler: the view leaves it as set
        internal bool PressedSet;

        public bool HitTestable
        {
            get => GetFlags(ElementFlags.HitTestable);
            set => SetFlags(ElementFlags.HitTestable, value, false);
        }

        public bool Focusable
        {
            get => GetFlags(ElementFlags.Focusable);
            set => SetFlags(ElementFlags.Focusable, value, false);
        }

        /// <summary>Focusable, visible and enabled.</summary>
        public bool IsFocusable => Focusable && IsVisible && IsEnabled;

        public bool ShowFocusRectangle
        {
            get => GetFlags(ElementFlags.ShowFocusRectangle);
            set => SetFlags(ElementFlags.ShowFocusRectangle, value, false);
        }

        public bool Focused => HostView?.FocusedElement == this;

        public bool ContainsFocus
        {
            get
            {
                var f = HostView?.FocusedElement;
                return f != null && (f == this || f.IsChildOf(this));
            }
        }

        /// <summary>Right-to-left layout: set on the element, else taken from the parent, else from the
        /// host control.</summary>
        public bool RightToLeft
        {
            get
            {
                for (Element e = this; e != null; e = e._parent)
                    if (e.GetFlags(ElementFlags.RightToLeftSet)) return e.GetFlags(ElementFlags.RightToLeft);
                var v = HostView;
                return v != null && v.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
            }
            set
            {
                bool old = RightToLeft;
                SetFlags(ElementFlags.RightToLeftSet, true, false);
                SetFlags(ElementFlags.RightToLeft, value, false);
                if (old != value) NotifyRightToLeft();
            }
        }

        /// <summary>True when laid out right-to-left.</summary>
        public bool IsRightToLeft => RightToLeft;

        internal void NotifyRightToLeft()
        {
            _renderStyle = null;
            OnRightToLeftChanged();
            SetDirty();
            if (_children != null)
                foreach (Element c in _children)
                    if (c != null && !c.GetFlags(ElementFlags.RightToLeftSet)) c.NotifyRightToLeft();
        }

        protected virtual void OnRightToLeftChanged() { }

        /// <summary>A mark the owner sets on an element it has already handled (e.g. during a focus walk).</summary>
        public bool Validated { get; set; }

        public virtual string ToolTipText
        {
            get => _toolTipText;
            set => _toolTipText = value;
        }

        /// <summary>The name given to UI automation.</summary>
        public virtual string UiaName => ToolTipText;

        /// <summary>The element's bounds on the screen, for UI automation (empty while it isn't shown).</summary>
        public virtual Rectangle UiaBounds
        {
            get
            {
                var v = HostView;
                if (v == null || !v.IsHandleCreated || !IsVisible) return Rectangle.Empty;
                return v.RectangleToScreen(v.GetBounds(this));
            }
        }

        /// <summary>Image shown by the element (drawn as the background image of its style).</summary>
        public virtual Image Image
        {
            get => Style.BackImage;
            set => Style.BackImage = value;
        }

        // ================================================================ style
        public Style Style
        {
            get
            {
                if (_style == null) Style = new Style();
                return _style;
            }
            set
            {
                if (_style == value) return;
                if (_style != null) _style.StyleChanged -= OnOwnStyleChanged;
                _style = value;
                if (_style != null) _style.StyleChanged += OnOwnStyleChanged;
                _renderStyle = null;
                SetDirty();
            }
        }

        void OnOwnStyleChanged(object sender, EventArgs e)
        {
            _renderStyle = null;
            SetDirty();
        }

        internal Style StyleOrNull => _style;

        /// <summary>The style the element is drawn with now: the sub-style of its state (Disabled,
        /// HotPressed, Pressed, Hot) when set, and for a dynamic style the copy its owner adjusted.</summary>
        public Style RenderStyle
        {
            get
            {
                if (_renderStyle != null) return _renderStyle;
                Style s = Style;
                if (!IsEnabled && s.DisabledOrNull != null) s = s.DisabledOrNull;
                else if (IsPressed && IsHot && s.HotPressedOrNull != null) s = s.HotPressedOrNull;
                else if (IsPressed && s.PressedOrNull != null) s = s.PressedOrNull;
                else if (IsHot && s.HotOrNull != null) s = s.HotOrNull;
                if (s.IsDynamic)
                {
                    var ds = new DynamicStyle(s, RightToLeft);
                    _renderStyle = ds;
                    // The owner of the style adjusts it, else the nearest of the owner's (or this element's)
                    // ancestors that handles it.
                    for (Element e = s.Owner as Element ?? this; e != null; e = e._parent)
                        if (e.UpdateStyle(ds, this)) break;
                }
                else _renderStyle = s;
                return _renderStyle;
            }
        }

        /// <summary>A style of a part the element draws itself (not of a child element): a dynamic style is
        /// adjusted for this element as its render style would be.</summary>
        internal Style ResolveStyle(Style s)
        {
            if (s == null || !s.IsDynamic) return s;
            var ds = new DynamicStyle(s, RightToLeft);
            if (s.Owner is Element owner) owner.UpdateStyle(ds, this);
            else
                for (Element e = this; e != null; e = e._parent)
                    if (e.UpdateStyle(ds, this)) break;
            return ds;
        }

        /// <summary>Adjusts the dynamic style an element renders with; true when handled.</summary>
        protected virtual bool UpdateStyle(DynamicStyle style, Element element) => false;

        /// <summary>The font this element draws its text with.</summary>
        public Font GetFont() => GetFont(this);

        /// <summary>The font of an element: its style's font, else its ancestors', else the host control's.</summary>
        public static Font GetFont(Element e)
        {
            for (Element x = e; x != null; x = x._parent)
            {
                var f = x.RenderStyle.Font;
                if (f != null) return f;
            }
            return e?.HostView?.Font ?? Control.DefaultFont;
        }

        /// <summary>The text colour of an element: its render style's, else its ancestors', else the host
        /// control's. With grayDisabled, a disabled element without a colour of its own gets GrayText.</summary>
        public static Color GetForeColor(Element e, bool grayDisabled)
        {
            for (Element x = e; x != null; x = x._parent)
            {
                var c = x.RenderStyle.ForeColor;
                if (!c.IsEmpty) return c;
            }
            if (grayDisabled && e != null && !e.IsEnabled) return SystemColors.GrayText;
            return e?.HostView?.ForeColor ?? SystemColors.ControlText;
        }

        public static Color GetBackColor(Element e)
        {
            for (Element x = e; x != null; x = x._parent)
            {
                var s = x.RenderStyle;
                var bp = s.BrushProvider;
                Color c = bp != null ? bp.GetBrushColor() : s.BackColor;
                if (!c.IsEmpty && c.A > 0) return c;
            }
            return e?.HostView?.BackColor ?? SystemColors.Control;
        }

        // ================================================================ geometry
        public Rectangle Bounds
        {
            get => _bounds;
            set
            {
                if (value.Size != _bounds.Size)
                {
                    SetFlags(ElementFlags.AutoWidth, false, false);
                    SetFlags(ElementFlags.AutoHeight, false, false);
                    _declared = Size.Empty;
                }
                SetBoundsCore(value, value.Size != _bounds.Size);
            }
        }

        internal void SetBoundsCore(Rectangle r, bool dirty)
        {
            if (r == _bounds) return;
            Rectangle old = _bounds;
            _bounds = r;
            if (dirty) SetDirty();
            else Invalidate();
            BoundsChanged?.Invoke(this, new C1.Win.Util.BoundsChangedEventArgs(old, r));
        }

        public Point Location
        {
            get => _bounds.Location;
            set => SetBoundsCore(new Rectangle(value, _bounds.Size), false);
        }

        public int Left
        {
            get => _bounds.X;
            set => Location = new Point(value, _bounds.Y);
        }

        public int Top
        {
            get => _bounds.Y;
            set => Location = new Point(_bounds.X, value);
        }

        public int Right => _bounds.Right;
        public int Bottom => _bounds.Bottom;

        /// <summary>Setting the width fixes it (AutoWidth off); a negative width makes it follow the content again.</summary>
        public int Width
        {
            get => _bounds.Width;
            set
            {
                if (value < 0) { SetFlags(ElementFlags.AutoWidth, true, false); SetDirty(); return; }
                SetFlags(ElementFlags.AutoWidth, false, false);
                _declared.Width = 0;
                SetBoundsCore(new Rectangle(_bounds.X, _bounds.Y, Math.Max(0, value), _bounds.Height), true);
            }
        }

        /// <summary>Setting the height fixes it (AutoHeight off); a negative height makes it follow the content again.</summary>
        public int Height
        {
            get => _bounds.Height;
            set
            {
                if (value < 0) { SetFlags(ElementFlags.AutoHeight, true, false); SetDirty(); return; }
                SetFlags(ElementFlags.AutoHeight, false, false);
                _declared.Height = 0;
                SetBoundsCore(new Rectangle(_bounds.X, _bounds.Y, _bounds.Width, Math.Max(0, value)), true);
            }
        }

        public Size Size
        {
            get => _bounds.Size;
            set { Width = value.Width; Height = value.Height; }
        }

        public void SetSize(Size size) => Size = size;
        public void SetSize(int width, int height) => Size = new Size(width, height);
        public void SetWidth(int width) => Width = width;

        /// <summary>Places the element and lays it out at that size. A fixed width or height placed smaller
        /// is not lost: the parent's next layout starts again from it (020's docked status strip keeps
        /// its 6 pixels after a first layout of its appointment at no size).</summary>
        public void SetBounds(Graphics g, Rectangle r)
        {
            if (!AutoWidth && _declared.Width == 0 && r.Width < _bounds.Width) _declared.Width = _bounds.Width;
            if (!AutoHeight && _declared.Height == 0 && r.Height < _bounds.Height) _declared.Height = _bounds.Height;
            Arrange(g, r);
        }

        void RestoreDeclaredSize()
        {
            if (_declared.Width > _bounds.Width) _bounds.Width = _declared.Width;
            if (_declared.Height > _bounds.Height) _bounds.Height = _declared.Height;
            _declared = Size.Empty;
        }

        public bool AutoWidth
        {
            get => GetFlags(ElementFlags.AutoWidth);
            set => SetFlags(ElementFlags.AutoWidth, value);
        }

        public bool AutoHeight
        {
            get => GetFlags(ElementFlags.AutoHeight);
            set => SetFlags(ElementFlags.AutoHeight, value);
        }

        /// <summary>Both dimensions follow the content.</summary>
        public bool AutoSize
        {
            get => AutoWidth && AutoHeight;
            set { AutoWidth = value; AutoHeight = value; }
        }

        /// <summary>The content area, in the element's own coordinates (inside margins, border and padding).</summary>
        public Rectangle ContentBounds
        {
            get
            {
                // never negative: a thin element with wide padding (020's 3-pixel group strips) has an
                // empty content area, which GDI+ on Mono can't clip or draw into
                Rectangle r = RenderStyle.Deflate(new Rectangle(Point.Empty, _bounds.Size));
                return new Rectangle(r.X, r.Y, Math.Max(0, r.Width), Math.Max(0, r.Height));
            }
        }

        /// <summary>Fills the parent's content area.</summary>
        public void SizeToParent()
        {
            if (_parent == null) return;
            var r = _parent.ContentBounds;
            SetBoundsCore(r, r.Size != _bounds.Size);
            // an auto-sized element keeps following its parent (020's UniformGridPanel fills its cell on every layout)
            if (!AutoSize) SetFlags(ElementFlags.AutoWidth | ElementFlags.AutoHeight, false, false);
        }

        /// <summary>Bounds of this element relative to an ancestor (null: the root).</summary>
        public Rectangle GetBounds(Element ancestor)
        {
            Rectangle r = _bounds;
            for (Element e = _parent; e != null && e != ancestor; e = e._parent)
                r.Offset(e._bounds.Location);
            return r;
        }

        /// <summary>Bounds in the host control's client coordinates (scroll applied).</summary>
        internal Rectangle ViewBounds
        {
            get
            {
                Rectangle r = GetBounds(null);
                var root = Root;
                if (root != this) r.Offset(root._bounds.Location);
                else r.Location = root._bounds.Location;
                var v = root._view;
                if (v != null) r.Offset(v.ScrollOrigin);
                for (Element e = _parent; e != null; e = e._parent)
                {
                    Point so = e.ChildOffset;     // content scrolled by an ancestor moves with it
                    r.Offset(-so.X, -so.Y);
                }
                return r;
            }
        }

        /// <summary>Origin used when the element scrolls its content (0,0 when it does not).</summary>
        public virtual Point GetScrollOrigin() => Point.Empty;

        /// <summary>Offset by which the children are drawn and hit-tested (the scroll position of a
        /// scrolling content). A part's own GetScrollOrigin marks where its scrolled area begins
        /// (020's views) and moves no children.</summary>
        internal virtual Point ChildOffset => Point.Empty;

        /// <summary>Screen point to the host control's client coordinates.</summary>
        public Point PointToClient(Point screen)
        {
            var v = HostView;
            return v != null ? v.PointToClient(screen) : screen;
        }

        /// <summary>Client point of the host control to screen coordinates.</summary>
        public Point PointToScreen(Point client)
        {
            var v = HostView;
            return v != null ? v.PointToScreen(client) : client;
        }

        /// <summary>The deepest visible hit-testable element under a point: a client point of the host
        /// control for the root, a point in the element's own coordinates for an element inside another
        /// (020's views hit-test their cell grids so).</summary>
        public virtual Element HitTest(Point pt)
        {
            Rectangle r = ViewBounds;
            if (_parent != null) pt.Offset(r.Location);
            return r.Contains(pt) ? HitTestCore(pt, r) : null;
        }

        internal Element HitTestCore(Point pt, Rectangle r)
        {
            if (_children != null)
            {
                Point o = r.Location;
                Point so = ChildOffset;
                o.Offset(-so.X, -so.Y);
                for (int i = _children.Count - 1; i >= 0; i--)
                {
                    Element c = _children[i];
                    if (c == null || !c.Visible || c.Width <= 0 || c.ExtentHeight <= 0) continue;
                    Rectangle cr = new Rectangle(o.X + c.Left, o.Y + c.Top, c.Width, c.ExtentHeight);
                    if (!cr.Contains(pt)) continue;
                    Element hit = c.HitTestCore(pt, cr);
                    if (hit != null) return hit;
                }
            }
            return HitTestable ? this : null;
        }

        /// <summary>The height the element and its children cover (a grid row: with its cells that span
        /// the rows below), where they are drawn and hit.</summary>
        internal virtual int ExtentHeight => Height;

        /// <summary>Includes a child in the hit test, focus walk and accessibility lists.</summary>
        protected virtual bool IsChildIncluded(Element child) => child.Visible;

        // ================================================================ dpi
        public int GetDeviceDPI() => HostView?.DeviceDpi ?? 96;

        public int ScaleToDeviceDPI(int value) => (int)Math.Round(value * GetDeviceDPI() / 96.0);

        public Size ScaleToDeviceDPI(Size value) => new Size(ScaleToDeviceDPI(value.Width), ScaleToDeviceDPI(value.Height));

        public Thickness ScaleToDeviceDPI(Thickness t) =>
            new Thickness(ScaleToDeviceDPI(t.Left), ScaleToDeviceDPI(t.Top), ScaleToDeviceDPI(t.Right), ScaleToDeviceDPI(t.Bottom));

        /// <summary>Called when the DPI of the host changes so the element can rescale its constants.</summary>
        protected virtual void RescaleConstantsForDpi(int oldDpi, int newDpi) { }

        internal void NotifyDpi(int oldDpi, int newDpi)
        {
            RescaleConstantsForDpi(oldDpi, newDpi);
            SetDirty();
            if (_children != null)
                foreach (Element c in _children) c?.NotifyDpi(oldDpi, newDpi);
        }

        // ================================================================ dirty / invalidate
        public bool IsDirty => GetFlags(ElementFlags.IsDirty);

        /// <summary>Marks the element (and its ancestors) for a new layout and repaint.</summary>
        public void SetDirty() => SetDirty(true, true);

        public void SetDirty(bool dirty) => SetDirty(dirty, true);

        /// <summary>Sets the layout mark; with dirty, parents are marked too when parents is true and the
        /// host repaints.</summary>
        public void SetDirty(bool dirty, bool parents)
        {
            if (dirty)
            {
                _renderStyle = null;
                _flags |= ElementFlags.IsDirty;
                if (parents)
                    for (Element e = _parent; e != null; e = e._parent)
                        e._flags |= ElementFlags.IsDirty;
                Root._view?.RequestLayout();
            }
            else
                _flags &= ~ElementFlags.IsDirty;
        }

        /// <summary>Repaints the element's area.</summary>
        public void Invalidate()
        {
            ClearRenderStyles();
            var v = HostView;
            if (v != null && v.IsHandleCreated) v.Invalidate(ViewBounds);
        }

        // the dynamic styles of the parts depend on the state of the element: they are made again
        void ClearRenderStyles()
        {
            _renderStyle = null;
            if (_children != null)
                foreach (Element c in _children) c?.ClearRenderStyles();
        }

        public void Invalidate(bool layout)
        {
            if (layout) SetDirty();
            else Invalidate();
        }

        // ================================================================ layout
        /// <summary>Lays the element out when it is dirty: children first, then its size, then alignment.</summary>
        public virtual void Layout(Graphics g)
        {
            if (!IsDirty) return;
            if (_children != null)
                foreach (Element c in _children) c?.RestoreDeclaredSize();
            LayoutChildren(g);
            AlignChildren(g);
            SetDirty(false);
        }

        /// <summary>Lays out with a graphics of the host control (or a screen-compatible one).</summary>
        public void Layout()
        {
            var v = HostView;
            using (var g = v != null && v.IsHandleCreated ? v.CreateGraphics() : Graphics.FromHwnd(IntPtr.Zero))
                Layout(g);
        }

        /// <summary>Lays out the children and sizes the element to its content: the children keep their
        /// places, and a leaf element sizes to what it shows.</summary>
        protected virtual void LayoutChildren(Graphics g)
        {
            Size content = MeasureContent(g, ContentBounds.Width);
            if (_children != null)
            {
                Rectangle cb = ContentBounds;
                foreach (Element c in _children)
                {
                    if (c == null || !c.Visible) continue;
                    if (c.IsDirty) c.Layout(g);
                    content.Width = Math.Max(content.Width, c.Right - cb.X);
                    content.Height = Math.Max(content.Height, c.Bottom - cb.Y);
                }
            }
            SizeToContent(g, false, content);
        }

        /// <summary>Size of what the element itself shows (text, image ...), without children.</summary>
        internal virtual Size MeasureContent(Graphics g, int maxWidth) => Size.Empty;

        /// <summary>Sets the auto-sized dimensions to the content size plus margins, border and padding
        /// (force: all dimensions).</summary>
        protected void SizeToContent(Graphics g, bool force, Size contentSize)
        {
            Size outer = RenderStyle.Inflate(contentSize);
            int w = _bounds.Width, h = _bounds.Height;
            if ((AutoWidth || force) && !(_arranging && !force)) w = outer.Width;
            if ((AutoHeight || force) && !(_arranging && !force)) h = outer.Height;
            if (w != _bounds.Width || h != _bounds.Height)
                SetBoundsCore(new Rectangle(_bounds.Location, new Size(w, h)), false);
        }

        /// <summary>Sizes to the children's bounding box.</summary>
        protected void SizeToContent(Graphics g, bool force)
        {
            Rectangle cb = ContentBounds;
            Size content = Size.Empty;
            if (_children != null)
                foreach (Element c in _children)
                    if (c != null && c.Visible)
                    {
                        content.Width = Math.Max(content.Width, c.Right - cb.X);
                        content.Height = Math.Max(content.Height, c.Bottom - cb.Y);
                    }
            SizeToContent(g, force, content);
        }

        /// <summary>Aligns the children in the content area per the style's alignments (a plain element
        /// aligns the block of its children as a whole).</summary>
        protected virtual void AlignChildren(Graphics g)
        {
            if (!HasChildren) return;
            var s = RenderStyle;
            Rectangle cb = ContentBounds;
            // Stretch: each auto-sized child fills the content area in that direction; children given
            // a fixed size keep their place (020's appointment layers)
            bool sh = AlignUtil.Kind(s.HorizontalAlignment) == AlignUtil.Stretch, sv = AlignUtil.Kind(s.VerticalAlignment) == AlignUtil.Stretch;
            if (sh || sv)
                foreach (Element c in VisibleChildren())
                {
                    bool h = sh && c.AutoWidth, v = sv && c.AutoHeight;
                    if (h || v) c.Arrange(g, new Rectangle(h ? cb.X : c.Left, v ? cb.Y : c.Top, h ? cb.Width : c.Width, v ? cb.Height : c.Height));
                }
            AlignHorizontally(cb, s.HorizontalAlignment, 0, _children.Count);
            AlignVertically(cb, s.VerticalAlignment, 0, _children.Count);
        }

        /// <summary>Moves children [first, first+count) as a block within rect horizontally.</summary>
        public void AlignHorizontally(Rectangle rect, Alignment alignment, int first, int count)
        {
            if (!Block(first, count, out Rectangle block)) return;
            int kind = AlignUtil.Kind(alignment);
            if (RightToLeft && (kind == AlignUtil.Near || kind == AlignUtil.Far)) kind = 2 - kind;
            int dx;
            switch (kind)
            {
                case AlignUtil.Center: dx = rect.X + (rect.Width - block.Width) / 2 - block.X; break;
                case AlignUtil.Far: dx = rect.Right - block.Right; break;
                case AlignUtil.Near: dx = rect.X - block.X; break;
                default: dx = 0; break;
            }
            if (dx != 0)
                for (int i = first; i < first + count && i < _children.Count; i++)
                    if (_children[i] != null && _children[i].Visible) _children[i].Left += dx;
        }

        /// <summary>Moves children [first, first+count) as a block within rect vertically.</summary>
        public void AlignVertically(Rectangle rect, Alignment alignment, int first, int count)
        {
            if (!Block(first, count, out Rectangle block)) return;
            int dy;
            switch (AlignUtil.Kind(alignment))
            {
                case AlignUtil.Center: dy = rect.Y + (rect.Height - block.Height) / 2 - block.Y; break;
                case AlignUtil.Far: dy = rect.Bottom - block.Bottom; break;
                case AlignUtil.Near: dy = rect.Y - block.Y; break;
                default: dy = 0; break;
            }
            if (dy != 0)
                for (int i = first; i < first + count && i < _children.Count; i++)
                    if (_children[i] != null && _children[i].Visible) _children[i].Top += dy;
        }

        bool Block(int first, int count, out Rectangle block)
        {
            block = Rectangle.Empty;
            bool any = false;
            if (_children == null) return false;
            for (int i = Math.Max(0, first); i < first + count && i < _children.Count; i++)
            {
                var c = _children[i];
                if (c == null || !c.Visible) continue;
                block = any ? Rectangle.Union(block, c.Bounds) : c.Bounds;
                any = true;
            }
            return any;
        }

        internal IEnumerable<Element> VisibleChildren()
        {
            if (!HasChildren) yield break;
            foreach (Element c in Children)
                if (c != null && c.Visible) yield return c;
        }

        /// <summary>Lays children out one after another along an axis (horizontal: left to right, mirrored
        /// right-to-left), sizes the panel, and places them with the style's alignments.</summary>
        internal void StackLayout(Graphics g, bool horizontal)
        {
            var s = RenderStyle;
            int spacing = horizontal ? s.ChildSpacing.Width : s.ChildSpacing.Height;
            var kids = new List<Element>(VisibleChildren());
            Rectangle cb = ContentBounds;
            int crossAvail = horizontal ? cb.Height : cb.Width;
            bool crossFixed = horizontal ? !AutoHeight || _arranging : !AutoWidth || _arranging;
            int crossAlign = AlignUtil.Kind(horizontal ? s.VerticalAlignment : s.HorizontalAlignment);
            int main = 0, cross = 0;
            foreach (var c in kids)
            {
                if (c.IsDirty) c.Layout(g);
                main += horizontal ? c.Width : c.Height;
                cross = Math.Max(cross, horizontal ? c.Height : c.Width);
            }
            if (kids.Count > 1) main += spacing * (kids.Count - 1);
            SizeToContent(g, false, horizontal ? new Size(main, cross) : new Size(cross, main));
            cb = ContentBounds;
            crossAvail = horizontal ? cb.Height : cb.Width;
            int mainAvail = horizontal ? cb.Width : cb.Height;
            if (!crossFixed) crossAvail = Math.Max(crossAvail, cross);

            int mainAlign = AlignUtil.Kind(horizontal ? s.HorizontalAlignment : s.VerticalAlignment);
            int start = 0, gap = spacing;
            if (mainAlign == AlignUtil.Center) start = (mainAvail - main) / 2;
            else if (mainAlign == AlignUtil.Far) start = mainAvail - main;
            else if (mainAlign == AlignUtil.Spread && kids.Count > 1 && mainAvail > main)
                gap = spacing + (mainAvail - main) / (kids.Count - 1);
            int stretchExtra = mainAlign == AlignUtil.Stretch && kids.Count > 0 && mainAvail > main ? mainAvail - main : 0;
            bool rtl = horizontal && RightToLeft;
            int pos = start;
            for (int i = 0; i < kids.Count; i++)
            {
                var c = kids[i];
                int len = horizontal ? c.Width : c.Height;
                if (stretchExtra > 0 && i == kids.Count - 1) len += stretchExtra;
                int clen = horizontal ? c.Height : c.Width;
                int coff = 0;
                if (crossAlign == AlignUtil.Stretch) clen = crossAvail;
                else if (crossAlign == AlignUtil.Center) coff = (crossAvail - clen) / 2;
                else if (crossAlign == AlignUtil.Far) coff = crossAvail - clen;
                Rectangle r = horizontal
                    ? new Rectangle(rtl ? cb.Right - pos - len : cb.X + pos, cb.Y + coff, len, clen)
                    : new Rectangle(cb.X + coff, cb.Y + pos, clen, len);
                if (r.Size != c.Size) c.Arrange(g, r);
                else c.Location = r.Location;
                pos += len + gap;
            }
        }

        /// <summary>Gives the element its final bounds from its parent: measured children keep their
        /// layout, and a size other than the measured one lays the children out again at that size.</summary>
        internal void Arrange(Graphics g, Rectangle r)
        {
            bool resized = r.Size != _bounds.Size;
            SetBoundsCore(r, false);
            if (resized || IsDirty)
            {
                _flags |= ElementFlags.IsDirty;
                _arranging = true;
                try { Layout(g); }
                finally { _arranging = false; }
                // a layout that moved or resized the element (SizeToParent, say) does not undo the arrangement
                if (_bounds != r) SetBoundsCore(r, false);
            }
        }

        /// <summary>Measures text with this element's font and style.</summary>
        public Size Measure(Graphics g, string text) => Measure(RenderStyle, g, text, -1);

        public Size Measure(Style style, Graphics g, string text) => Measure(style, g, text, -1);

        public Size Measure(Style style, Graphics g, string text, int maxWidth)
        {
            style = style ?? RenderStyle;
            Font f = style.Font ?? GetFont(this);
            return Painter.MeasureText(g, text, f, style, maxWidth);
        }

        /// <summary>Adds the outline of a rounded box (style corners, deflated by the thickness) to a path.</summary>
        public void BuildRoundRectPath(Style style, GraphicsPath path, Rectangle r, Thickness deflate)
        {
            r = deflate.Deflate(r);
            using (var p = DrawUtil.CreatePath(style.Corners, RightToLeft, r)) path.AddPath(p, false);
        }

        // ================================================================ render
        /// <summary>Paints the element in r (its bounds in the host's client coordinates): background,
        /// image and border of its render style, its content, its children, and the focus mark.</summary>
        public virtual void Render(Graphics g, Rectangle r)
        {
            // a dynamic style is resolved again for each paint (its owner's state may have changed)
            if (_renderStyle is DynamicStyle) _renderStyle = null;
            Style s = RenderStyle;
            bool rtl = RightToLeft;
            Rectangle box = (rtl ? s.Margins.Mirror() : s.Margins).Deflate(r);
            Painter.FillBackground(g, s, box, rtl);
            if (s.BackImage != null)
                Painter.DrawImage(g, s.BackImage, (rtl ? s.Border.Mirror() : s.Border).Deflate(box), s.BackImageAlignment, s.BackImageScaling);
            Painter.DrawBorder(g, s, box, rtl);
            Rectangle content = ContentBounds;
            content.Offset(r.Location);
            RenderContent(g, content);
            RenderChildren(g, r);
            if (Focused && ShowFocusRectangle && HostView != null && HostView.Focused)
                ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate((rtl ? s.Border.Mirror() : s.Border).Deflate(box), -1, -1));
        }

        /// <summary>Paints what the element itself shows in its content rectangle.</summary>
        public virtual void RenderContent(Graphics g, Rectangle r) { }

        /// <summary>Paints a content (a string or an image; null: nothing) in r with a style.</summary>
        protected void RenderContent(Style style, Graphics g, object content, Rectangle r)
        {
            style = style ?? RenderStyle;
            if (content is string text)
            {
                Color c = !style.ForeColor.IsEmpty ? style.ForeColor : GetForeColor(this, true);
                Painter.DrawText(g, text, style.Font ?? GetFont(this), c, style, r, RightToLeft);
            }
            else if (content is Image img)
                Painter.DrawImage(g, img, r, style.ImageAlignment, style.ImageScaling);
        }

        /// <summary>True for elements that show only the part of their children inside their content area.</summary>
        internal virtual bool ClipsChildren => false;

        internal void RenderChildren(Graphics g, Rectangle r)
        {
            if (_children == null) return;
            Point so = ChildOffset;
            RectangleF clip = g.ClipBounds;
            var state = g.Save();
            Rectangle cb = ContentBounds;
            cb.Offset(r.Location);
            if (so != Point.Empty || ClipsChildren) g.SetClip(cb, CombineMode.Intersect);
            foreach (Element c in _children.ToArray())
            {
                if (c == null || !c.Visible || c.Width <= 0 || c.ExtentHeight <= 0) continue;
                Rectangle cr = new Rectangle(r.X + c.Left - so.X, r.Y + c.Top - so.Y, c.Width, c.Height);
                if (!clip.IntersectsWith(new Rectangle(cr.X, cr.Y, cr.Width, c.ExtentHeight))) continue;
                c.Render(g, cr);
            }
            g.Restore(state);
        }

        // ================================================================ focus
        public bool Focus()
        {
            var v = HostView;
            if (v == null || !Focusable || !IsEnabled) return false;
            if (!v.Focused && v.CanFocus) v.Focus();
            v.SetFocusedElement(this);
            return v.FocusedElement == this;
        }

        public virtual void OnGotFocus(EventArgs e)
        {
            GotFocus?.Invoke(this, e);
        }

        public virtual void OnLostFocus(EventArgs e)
        {
            LostFocus?.Invoke(this, e);
        }

        /// <summary>The focus leaves the element for another of its view: the element checks and commits its
        /// edit here; a cancel keeps the focus on it.</summary>
        public virtual void OnValidating(System.ComponentModel.CancelEventArgs e) { }

        // raise the events only: the parts call these from their OnGotFocus/OnLostFocus overrides
        // in place of the base method (020's AppointmentElement, 015's input elements)
        public void RaiseGotFocus(EventArgs e) => GotFocus?.Invoke(this, e);
        public void RaiseLostFocus(EventArgs e) => LostFocus?.Invoke(this, e);

        /// <summary>True for keys the element handles itself (the view does not use them for focus moves).</summary>
        public virtual bool IsInputKey(Keys keyData) => false;

        // ================================================================ input
        public virtual void OnMouseDown(MouseEventArgs e) { }
        public virtual void OnMouseUp(MouseEventArgs e) { }
        public virtual void OnMouseMove(MouseEventArgs e) { }
        /// <summary>The mouse entered the element (it became the hot element).</summary>
        public virtual void OnMouseEnter(EventArgs e) { }
        public virtual void OnMouseLeave(EventArgs e) { }
        /// <summary>The mouse entered the element or one of its children.</summary>
        public virtual void OnMouseEnterHover(EventArgs e) { }
        public virtual void OnMouseLeaveHover(EventArgs e) { }
        /// <summary>The element lost the mouse capture without a mouse-up over it.</summary>
        public virtual void OnMouseLostCapture(MouseEventArgs e) { }
        /// <summary>True when the element used the wheel.</summary>
        public virtual bool OnMouseWheel(MouseEventArgs e) => false;

        public virtual void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }

        public virtual void OnDoubleClick(EventArgs e)
        {
            DoubleClick?.Invoke(this, e);
        }

        /// <summary>A click finished on the element (the view calls this after mouse down and up).</summary>
        internal virtual void PerformClickInternal() => OnClick(EventArgs.Empty);

        public virtual void OnKeyDown(KeyEventArgs e) { }
        public virtual void OnKeyUp(KeyEventArgs e) { }
        public virtual void OnKeyPress(KeyPressEventArgs e) { }
        public virtual void OnTextChanged(EventArgs e) { }

        /// <summary>The first element below root whose mnemonic (the char after '&amp;' in its text) is ch.</summary>
        public static IMnemonicElement FindMnemonic(Element root, char ch)
        {
            if (root == null) return null;
            if (root is IMnemonicElement m && root is TextElement te && HasMnemonic(te.Text, ch) && root.IsVisible && root.IsEnabled)
                return m;
            if (root is IMnemonicElement m2 && root is ButtonElement be && HasMnemonic(be.Text, ch) && root.IsVisible && root.IsEnabled)
                return m2;
            if (root._children != null)
                foreach (Element c in root._children)
                {
                    if (c == null) continue;
                    var r = FindMnemonic(c, ch);
                    if (r != null) return r;
                }
            return null;
        }

        static bool HasMnemonic(string text, char ch) =>
            text != null && Control.IsMnemonic(ch, text);
    }

    /// <summary>The children of an element; adding sets the parent, removing clears it. It is an ArrayList
    /// (callers cast it) with an Element indexer.</summary>
    public class ElementList : ArrayList
    {
        readonly Element _owner;

        public ElementList() { }

        public ElementList(Element owner) { _owner = owner; }

        public new Element this[int index]
        {
            get => (Element)base[index];
            set
            {
                var old = (Element)base[index];
                if (old == value) return;
                old?.SetParentInternal(null);
                base[index] = value;
                Attach(value);
            }
        }

        void Attach(Element e)
        {
            if (_owner == null || e == null) return;
            e.Parent?.Children.Remove(e);
            e.SetParentInternal(_owner);
            _owner.SetDirty();
        }

        public override int Add(object value)
        {
            var e = (Element)value;
            if (_owner != null && e?.Parent != null) e.Parent.Children.Remove(e);
            int i = base.Add(e);
            if (_owner != null && e != null) { e.SetParentInternal(_owner); _owner.SetDirty(); }
            _owner?.OnChildrenChanged();
            return i;
        }

        public override void AddRange(ICollection c)
        {
            foreach (object o in c) Add(o);
        }

        public override void Insert(int index, object value)
        {
            var e = (Element)value;
            if (_owner != null && e?.Parent != null)
            {
                int at = e.Parent == _owner ? IndexOf(e) : -1;
                e.Parent.Children.Remove(e);
                if (at >= 0 && at < index) index--;
            }
            base.Insert(index, e);
            if (_owner != null && e != null) { e.SetParentInternal(_owner); _owner.SetDirty(); }
            _owner?.OnChildrenChanged();
        }

        public override void InsertRange(int index, ICollection c)
        {
            foreach (object o in c) Insert(index++, o);
        }

        public override void Remove(object obj)
        {
            int i = IndexOf(obj);
            if (i >= 0) RemoveAt(i);
        }

        public override void RemoveAt(int index)
        {
            var e = (Element)base[index];
            base.RemoveAt(index);
            Detach(e);
            _owner?.OnChildrenChanged();
        }

        public override void RemoveRange(int index, int count)
        {
            for (int i = 0; i < count; i++) RemoveAt(index);
        }

        public override void Clear()
        {
            var all = ToArray();
            base.Clear();
            foreach (Element e in all) Detach(e);
            _owner?.OnChildrenChanged();
        }

        void Detach(Element e)
        {
            if (_owner == null || e == null) return;
            var v = _owner.HostView;
            if (v != null) v.OnElementRemoved(e);
            e.SetParentInternal(null);
            _owner.SetDirty();
        }

        public new Element[] ToArray() => (Element[])base.ToArray(typeof(Element));
    }
}
