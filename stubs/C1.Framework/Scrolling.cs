// Stand-in for C1.Framework's element scrolling: ScrollablePanel (shows a content element through a
// viewport at a scroll position), ScrollBarElement (an element-drawn scroll bar with line and page
// buttons and a draggable thumb), ScrollBarPanel (a scrollable panel with the scroll bars it needs)
// and ScrollableStackPanel (content scrolled by previous/next buttons). Written from the parts' callers.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>Shows its content element through its content area, offset by ScrollPosition.</summary>
    public class ScrollablePanel : Element
    {
        Element _content;
        Point _pos;     // positive offset

        public ScrollablePanel() { }
        public ScrollablePanel(Style style) : base(style) { }

        /// <summary>Which directions the content may exceed the viewport in.</summary>
        internal ScrollBars ScrollDirections { get; set; } = ScrollBars.Both;

        public event EventHandler ScrollPositionChanged;

        public Element ContentElement
        {
            get => _content;
            set
            {
                if (_content == value) return;
                if (_content != null) Children.Remove(_content);
                _content = value;
                if (_content != null) Children.Add(_content);
                _pos = Point.Empty;
                SetDirty();
            }
        }

        /// <summary>The scroll offset as a negative point (0,0: top-left of the content shown).</summary>
        public Point ScrollPosition
        {
            get => new Point(-_pos.X, -_pos.Y);
            set => SetOffset(new Point(-value.X, -value.Y));
        }

        /// <summary>Largest offsets the content allows.</summary>
        internal Size MaxOffset
        {
            get
            {
                Rectangle cb = ContentBounds;
                if (_content == null) return Size.Empty;
                return new Size(Math.Max(0, _content.Width - cb.Width), Math.Max(0, _content.Height - cb.Height));
            }
        }

        internal void SetOffset(Point p)
        {
            Size max = MaxOffset;
            p = new Point(Math.Max(0, Math.Min(p.X, max.Width)), Math.Max(0, Math.Min(p.Y, max.Height)));
            if (p == _pos) return;
            _pos = p;
            Invalidate();
            HostView?.UpdateHostsLater();
            ScrollPositionChanged?.Invoke(this, EventArgs.Empty);
        }

        public override Point GetScrollOrigin() => _pos;

        internal override Point ChildOffset => _pos;

        internal override bool ClipsChildren => true;

        /// <summary>Scrolls so an element inside the content is visible.</summary>
        public void ScrollIntoView(Element element)
        {
            if (element == null || _content == null || (element != _content && !element.IsChildOf(_content))) return;
            Rectangle er = element.GetBounds(this);     // in this panel's coordinates, unscrolled
            Rectangle cb = ContentBounds;
            Point p = _pos;
            if (er.Bottom - p.Y > cb.Bottom) p.Y = er.Bottom - cb.Bottom;
            if (er.Top - p.Y < cb.Top) p.Y = er.Top - cb.Top;
            if (er.Right - p.X > cb.Right) p.X = er.Right - cb.Right;
            if (er.Left - p.X < cb.Left) p.X = er.Left - cb.Left;
            SetOffset(p);
        }

        /// <summary>Scrolls so a rectangle of the content element (in its coordinates) is visible.</summary>
        public void ScrollIntoView(Rectangle bounds)
        {
            if (_content == null) return;
            Rectangle cb = ContentBounds;
            bounds.Offset(_content.Location);
            Point p = _pos;
            if (bounds.Bottom - p.Y > cb.Bottom) p.Y = bounds.Bottom - cb.Bottom;
            if (bounds.Top - p.Y < cb.Top) p.Y = bounds.Top - cb.Top;
            if (bounds.Right - p.X > cb.Right) p.X = bounds.Right - cb.Right;
            if (bounds.Left - p.X < cb.Left) p.X = bounds.Left - cb.Left;
            SetOffset(p);
        }

        protected override void LayoutChildren(Graphics g)
        {
            if (_content == null) { SizeToContent(g, false, Size.Empty); return; }
            Rectangle cb = ContentBounds;
            bool v = (ScrollDirections & ScrollBars.Vertical) != 0, h = (ScrollDirections & ScrollBars.Horizontal) != 0;
            if (_content.IsDirty) _content.Layout(g);
            SizeToContent(g, false, _content.Size);
            cb = ContentBounds;
            // the content follows the viewport in the directions it does not scroll
            int w = h ? Math.Max(_content.Width, _content.AutoWidth ? 0 : _content.Width) : cb.Width;
            int ht = v ? _content.Height : cb.Height;
            if (h && !v && _content.AutoHeight) ht = cb.Height;
            if (v && !h && _content.AutoWidth) w = cb.Width;
            var r = new Rectangle(cb.Location, new Size(w, ht));
            if (r.Size != _content.Size) _content.Arrange(g, r); else _content.Location = r.Location;
            // measured at its content's size, an auto-sized panel has no viewport yet: the offset is
            // fitted once its parent arranges it (020's time rulers keep their place through a layout)
            if (_arranging || !AutoWidth && !AutoHeight) SetOffset(_pos);
        }

        protected override void AlignChildren(Graphics g) { }

        public override bool OnMouseWheel(MouseEventArgs e)
        {
            Size max = MaxOffset;
            int step = System.Windows.Forms.SystemInformation.MouseWheelScrollLines * 16 * e.Delta / 120;
            Point old = _pos;
            if (max.Height > 0) SetOffset(new Point(_pos.X, _pos.Y - step));
            else if (max.Width > 0) SetOffset(new Point(_pos.X - step, _pos.Y));
            return _pos != old;
        }
    }

    /// <summary>A scroll bar drawn with elements: line buttons at the ends, page areas and a thumb.
    /// Value runs from Minimum to Maximum - LargeChange + 1; where LargeChange is never set, from Minimum
    /// to Maximum, a page being the bar's own length.</summary>
    public class ScrollBarElement : Element
    {
        readonly bool _horizontal;
        int _min, _max = 100, _value, _small = 1, _large = 10;
        bool _largeSet;

        public ScrollBarElement() : this(false) { }

        /// <summary>A horizontal (true) or vertical (false) scroll bar.</summary>
        public ScrollBarElement(bool horizontal)
        {
            _horizontal = horizontal;
            HitTestable = true;
            LineUpButton = new ScrollButton(this, -1, false) { Style = new Style { BackColor = SystemColors.Control } };
            PageUpButton = new ScrollButton(this, -1, true);
            Thumb = new ThumbElement(this) { Style = new Style { BackColor = SystemColors.ControlDark, Margins = 2 } };
            PageDownButton = new ScrollButton(this, 1, true);
            LineDownButton = new ScrollButton(this, 1, false) { Style = new Style { BackColor = SystemColors.Control } };
            Children.Add(PageUpButton);
            Children.Add(PageDownButton);
            Children.Add(LineUpButton);
            Children.Add(LineDownButton);
            Children.Add(Thumb);
            Style = new Style { BackColor = SystemColors.ScrollBar };
            if (horizontal) Height = System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight;
            else Width = System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
        }

        public bool Horizontal => _horizontal;
        public Orientation Orientation => _horizontal ? Orientation.Horizontal : Orientation.Vertical;

        public RepeatButtonElement LineUpButton { get; }
        public RepeatButtonElement LineDownButton { get; }
        public RepeatButtonElement PageUpButton { get; }
        public RepeatButtonElement PageDownButton { get; }
        public Element Thumb { get; }

        /// <summary>True: the thumb length shows the visible share of the content.</summary>
        public bool ProportionalThumb { get; set; } = true;
        /// <summary>Scale applied to the buttons' and thumb's minimum lengths.</summary>
        public float ZoomFactor { get; set; } = 1f;

        public event EventHandler ValueChanged;

        public int Minimum { get => _min; set { _min = value; Clamp(); SetDirty(); } }
        public int Maximum { get => _max; set { _max = value; Clamp(); SetDirty(); } }
        public int SmallChange { get => _small; set => _small = Math.Max(1, value); }
        public int LargeChange { get => _largeSet ? _large : Math.Max(1, _horizontal ? Width : Height); set { _large = Math.Max(1, value); _largeSet = true; Clamp(); SetDirty(); } }
        internal int MaxValue => Math.Max(_min, _largeSet ? _max - _large + 1 : _max);

        public int Value
        {
            get => _value;
            set
            {
                value = Math.Max(_min, Math.Min(value, MaxValue));
                if (_value == value) return;
                _value = value;
                SetDirty();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void Clamp()
        {
            if (_value > MaxValue || _value < _min) Value = _value;
        }

        internal void Step(int dir, bool page) => Value += dir * (page ? LargeChange : _small);

        protected override void LayoutChildren(Graphics g)
        {
            int thick = _horizontal ? (AutoHeight ? System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight : Height) : (AutoWidth ? System.Windows.Forms.SystemInformation.VerticalScrollBarWidth : Width);
            SizeToContent(g, false, _horizontal ? new Size(thick * 3, thick) : new Size(thick, thick * 3));
            Rectangle cb = ContentBounds;
            int len = _horizontal ? cb.Width : cb.Height;
            int across = _horizontal ? cb.Height : cb.Width;
            int btn = Math.Min((int)(across * Math.Max(0.1f, ZoomFactor)), len / 2);
            int track = Math.Max(0, len - 2 * btn);
            int range = Math.Max(1, MaxValue - _min + LargeChange);
            int thumb = ProportionalThumb ? Math.Max(Math.Min(track, (int)(across * 0.8)), (int)((long)track * LargeChange / range)) : Math.Min(track, across);
            thumb = Math.Min(thumb, track);
            int span = MaxValue - _min;
            int tpos = span > 0 ? (int)((long)(track - thumb) * (_value - _min) / span) : 0;
            Rectangle R(int start, int length) => _horizontal
                ? new Rectangle(cb.X + start, cb.Y, Math.Max(0, length), across)
                : new Rectangle(cb.X, cb.Y + start, across, Math.Max(0, length));
            Place(g, LineUpButton, R(0, btn));
            Place(g, PageUpButton, R(btn, tpos));
            Place(g, Thumb, R(btn + tpos, thumb));
            Place(g, PageDownButton, R(btn + tpos + thumb, track - tpos - thumb));
            Place(g, LineDownButton, R(len - btn, btn));
            Thumb.Visible = span > 0 && IsEnabled;
        }

        static void Place(Graphics g, Element e, Rectangle r)
        {
            if (r.Size != e.Size) e.Arrange(g, r); else e.Location = r.Location;
        }

        protected override void AlignChildren(Graphics g) { }

        /// <summary>Pixels of track per value unit.</summary>
        internal double PixelsPerValue
        {
            get
            {
                Rectangle cb = ContentBounds;
                int len = (_horizontal ? cb.Width : cb.Height) - 2 * (_horizontal ? LineUpButton.Width : LineUpButton.Height);
                int track = len - (_horizontal ? Thumb.Width : Thumb.Height);
                int span = MaxValue - _min;
                return span > 0 && track > 0 ? (double)track / span : 0;
            }
        }

        public override bool OnMouseWheel(MouseEventArgs e)
        {
            int old = _value;
            Value -= Math.Sign(e.Delta) * _small * System.Windows.Forms.SystemInformation.MouseWheelScrollLines;
            return old != _value;
        }

        sealed class ScrollButton : RepeatButtonElement
        {
            readonly ScrollBarElement _bar;
            readonly int _dir;
            readonly bool _page;

            public ScrollButton(ScrollBarElement bar, int dir, bool page)
            {
                _bar = bar;
                _dir = dir;
                _page = page;
                Delay = 300;
                Interval = 50;
            }

            protected override void OnClick()
            {
                _bar.Step(_dir, _page);
                base.OnClick();
            }

            public override void RenderContent(Graphics g, Rectangle r)
            {
                if (_page || RenderStyle.BackImage != null || r.Width < 4 || r.Height < 4) return;
                int s = Math.Min(r.Width, r.Height) / 3;
                var c = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
                Point[] pts = _bar._horizontal
                    ? (_dir < 0 ? new[] { new Point(c.X - s / 2, c.Y), new Point(c.X + s / 2, c.Y - s), new Point(c.X + s / 2, c.Y + s) }
                                : new[] { new Point(c.X + s / 2, c.Y), new Point(c.X - s / 2, c.Y - s), new Point(c.X - s / 2, c.Y + s) })
                    : (_dir < 0 ? new[] { new Point(c.X, c.Y - s / 2), new Point(c.X - s, c.Y + s / 2), new Point(c.X + s, c.Y + s / 2) }
                                : new[] { new Point(c.X, c.Y + s / 2), new Point(c.X - s, c.Y - s / 2), new Point(c.X + s, c.Y - s / 2) });
                Color col = _bar.IsEnabled ? GetForeColor(this, true) : SystemColors.GrayText;
                using (var br = new SolidBrush(col)) g.FillPolygon(br, pts);
            }
        }

        sealed class ThumbElement : ButtonElement
        {
            readonly ScrollBarElement _bar;
            Point _down;
            int _downValue;

            public ThumbElement(ScrollBarElement bar) { _bar = bar; }

            public override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                _down = e.Location;
                _downValue = _bar.Value;
            }

            public override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                if (!IsPressed) return;
                double ppv = _bar.PixelsPerValue;
                if (ppv <= 0) return;
                int d = _bar._horizontal ? e.X - _down.X : e.Y - _down.Y;
                _bar.Value = _downValue + (int)Math.Round(d / ppv);
            }

            internal override void PerformClickInternal() { }
        }
    }

    /// <summary>A scrollable panel with a vertical and a horizontal scroll bar shown when the content
    /// exceeds the panel in a direction allowed by ScrollBars.</summary>
    public class ScrollBarPanel : Element
    {
        ScrollBars _scrollBars = ScrollBars.Both;
        bool _syncing;

        public ScrollBarPanel()
        {
            ScrollablePanel = new ScrollablePanel();
            ScrollBarVertical = new ScrollBarElement(false) { Visible = false };
            ScrollBarHorizontal = new ScrollBarElement(true) { Visible = false };
            Children.Add(ScrollablePanel);
            Children.Add(ScrollBarVertical);
            Children.Add(ScrollBarHorizontal);
            ScrollBarVertical.ValueChanged += (s, e) => OnBarChanged();
            ScrollBarHorizontal.ValueChanged += (s, e) => OnBarChanged();
            ScrollablePanel.ScrollPositionChanged += (s, e) => SyncBars();
        }

        public ScrollBarPanel(Style style) : this() { Style = style; }

        public ScrollablePanel ScrollablePanel { get; }
        public ScrollBarElement ScrollBarVertical { get; }
        public ScrollBarElement ScrollBarHorizontal { get; }

        public Element ContentElement
        {
            get => ScrollablePanel.ContentElement;
            set => ScrollablePanel.ContentElement = value;
        }

        /// <summary>The directions the content may scroll in.</summary>
        public ScrollBars ScrollBars
        {
            get => _scrollBars;
            set { if (_scrollBars != value) { _scrollBars = value; SetDirty(); } }
        }

        void OnBarChanged()
        {
            if (_syncing) return;
            ScrollablePanel.SetOffset(new Point(ScrollBarHorizontal.Value, ScrollBarVertical.Value));
        }

        void SyncBars()
        {
            _syncing = true;
            try
            {
                Point p = ScrollablePanel.GetScrollOrigin();
                ScrollBarVertical.Value = p.Y;
                ScrollBarHorizontal.Value = p.X;
            }
            finally { _syncing = false; }
        }

        protected override void LayoutChildren(Graphics g)
        {
            var sp = ScrollablePanel;
            sp.ScrollDirections = _scrollBars;
            Element content = sp.ContentElement;
            if (content != null && content.IsDirty) content.Layout(g);
            Size need = content?.Size ?? Size.Empty;
            SizeToContent(g, false, need);
            Rectangle cb = ContentBounds;
            int vw = ScrollBarVertical.AutoWidth ? System.Windows.Forms.SystemInformation.VerticalScrollBarWidth : ScrollBarVertical.Width;
            int hh = ScrollBarHorizontal.AutoHeight ? System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight : ScrollBarHorizontal.Height;
            bool v = false, h = false;
            Rectangle view = cb;
            for (int pass = 0; pass < 3; pass++)
            {
                view = new Rectangle(cb.X, cb.Y, Math.Max(0, cb.Width - (v ? vw : 0)), Math.Max(0, cb.Height - (h ? hh : 0)));
                sp.Arrange(g, view);
                Size c = sp.ContentElement?.Size ?? Size.Empty;
                bool nv = (_scrollBars & ScrollBars.Vertical) != 0 && c.Height > view.Height;
                bool nh = (_scrollBars & ScrollBars.Horizontal) != 0 && c.Width > view.Width;
                if (nv == v && nh == h) break;
                v = nv; h = nh;
            }
            bool rtl = RightToLeft;
            ScrollBarVertical.Visible = v;
            ScrollBarHorizontal.Visible = h;
            if (rtl && v) { view.X = cb.X + vw; sp.Location = view.Location; }
            Size cs = sp.ContentElement?.Size ?? Size.Empty;
            _syncing = true;
            try
            {
                if (v)
                {
                    ScrollBarVertical.Maximum = Math.Max(0, cs.Height - 1);
                    ScrollBarVertical.LargeChange = Math.Max(1, view.Height);
                    ScrollBarVertical.SmallChange = Math.Max(1, view.Height / 10);
                    ScrollBarVertical.Arrange(g, new Rectangle(rtl ? cb.X : cb.Right - vw, cb.Y, vw, view.Height));
                }
                if (h)
                {
                    ScrollBarHorizontal.Maximum = Math.Max(0, cs.Width - 1);
                    ScrollBarHorizontal.LargeChange = Math.Max(1, view.Width);
                    ScrollBarHorizontal.SmallChange = Math.Max(1, view.Width / 10);
                    ScrollBarHorizontal.Arrange(g, new Rectangle(view.X, cb.Bottom - hh, view.Width, hh));
                }
            }
            finally { _syncing = false; }
            SyncBars();
        }

        protected override void AlignChildren(Graphics g) { }

        public override bool OnMouseWheel(MouseEventArgs e) => ScrollablePanel.OnMouseWheel(e);
    }

    /// <summary>Content in a scrollable panel between a previous and a next button that scroll it by
    /// ScrollStep (shown when the content does not fit, or always with ForceScrollButtons).</summary>
    public class ScrollableStackPanel : Element
    {
        public ScrollableStackPanel()
        {
            ScrollablePanel = new ScrollablePanel { ScrollDirections = ScrollBars.Vertical };
            ButtonPrevious = new StepButton(this, -1);
            ButtonNext = new StepButton(this, 1);
            Children.Add(ButtonPrevious);
            Children.Add(ScrollablePanel);
            Children.Add(ButtonNext);
        }

        public ScrollablePanel ScrollablePanel { get; }
        public RepeatButtonElement ButtonPrevious { get; }
        public RepeatButtonElement ButtonNext { get; }

        public Element ContentElement
        {
            get => ScrollablePanel.ContentElement;
            set => ScrollablePanel.ContentElement = value;
        }

        /// <summary>Height of the scroll buttons.</summary>
        public int ButtonSize { get; set; } = 12;
        public bool ForceScrollButtons { get; set; }
        public int ScrollStep { get; set; } = 16;
        public int ScrollDelay { get => ButtonNext.Delay; set { ButtonNext.Delay = value; ButtonPrevious.Delay = value; } }
        /// <summary>Delay before scrolling starts when the mouse rests on a button.</summary>
        public int ScrollDelayHover { get; set; } = 400;
        public int ScrollInterval { get => ButtonNext.Interval; set { ButtonNext.Interval = value; ButtonPrevious.Interval = value; } }

        internal void Step(int dir)
        {
            var p = ScrollablePanel.GetScrollOrigin();
            ScrollablePanel.SetOffset(new Point(p.X, p.Y + dir * ScrollStep));
            SetDirty();
        }

        protected override void LayoutChildren(Graphics g)
        {
            Element content = ContentElement;
            if (content != null && content.IsDirty) content.Layout(g);
            Size need = content?.Size ?? Size.Empty;
            SizeToContent(g, false, need);
            Rectangle cb = ContentBounds;
            bool show = ForceScrollButtons || need.Height > cb.Height;
            int b = show ? ButtonSize : 0;
            ButtonPrevious.Visible = ButtonNext.Visible = show;
            if (show)
            {
                ButtonPrevious.Arrange(g, new Rectangle(cb.X, cb.Y, cb.Width, b));
                ButtonNext.Arrange(g, new Rectangle(cb.X, cb.Bottom - b, cb.Width, b));
            }
            ScrollablePanel.Arrange(g, new Rectangle(cb.X, cb.Y + b, cb.Width, Math.Max(0, cb.Height - 2 * b)));
            Point p = ScrollablePanel.GetScrollOrigin();
            Size max = ScrollablePanel.MaxOffset;
            ButtonPrevious.Enabled = p.Y > 0;
            ButtonNext.Enabled = p.Y < max.Height;
        }

        protected override void AlignChildren(Graphics g) { }

        public override bool OnMouseWheel(MouseEventArgs e)
        {
            bool r = ScrollablePanel.OnMouseWheel(e);
            if (r) SetDirty();
            return r;
        }

        sealed class StepButton : RepeatButtonElement
        {
            readonly ScrollableStackPanel _owner;
            readonly int _dir;

            public StepButton(ScrollableStackPanel owner, int dir)
            {
                _owner = owner;
                _dir = dir;
            }

            protected override void OnClick()
            {
                _owner.Step(_dir);
                base.OnClick();
            }

            public override void RenderContent(Graphics g, Rectangle r)
            {
                if (RenderStyle.BackImage != null || r.Height < 3) return;
                int s = Math.Min(r.Height / 2, 4);
                var c = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
                Point[] pts = _dir < 0
                    ? new[] { new Point(c.X, c.Y - s / 2), new Point(c.X - s, c.Y + s / 2), new Point(c.X + s, c.Y + s / 2) }
                    : new[] { new Point(c.X, c.Y + s / 2), new Point(c.X - s, c.Y - s / 2), new Point(c.X + s, c.Y - s / 2) };
                using (var br = new SolidBrush(IsEnabled ? GetForeColor(this, true) : SystemColors.GrayText)) g.FillPolygon(br, pts);
            }
        }
    }
}
