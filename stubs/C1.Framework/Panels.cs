// Stand-in for C1.Framework's layout panels: BasePanel, RowPanel (left to right), ColumnPanel (top to
// bottom), StackPanel, FlowPanel (rows that wrap) and DockPanel (children docked to the edges). Each
// measures its visible children, sizes itself to them when auto-sized, and places them in its content
// area honouring margins, padding, child spacing, fixed sizes and the style's alignments. Written from
// the parts' callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>Base of the layout panels.</summary>
    public class BasePanel : Element
    {
        public BasePanel() { }
        public BasePanel(Style style) : base(style) { }
    }

    /// <summary>Children side by side, left to right (right to left when mirrored).</summary>
    public class RowPanel : BasePanel
    {
        public RowPanel() { }
        public RowPanel(Style style) : base(style) { }

        protected override void LayoutChildren(Graphics g) => StackLayout(g, true);

        protected override void AlignChildren(Graphics g) { }
    }

    /// <summary>Children one below the other (side by side when Orientation is Horizontal).</summary>
    public class ColumnPanel : BasePanel
    {
        Orientation _orientation = Orientation.Vertical;

        public ColumnPanel() { }
        public ColumnPanel(Style style) : base(style) { }

        public Orientation Orientation
        {
            get => _orientation;
            set { if (_orientation != value) { _orientation = value; SetDirty(); } }
        }

        protected override void LayoutChildren(Graphics g) => StackLayout(g, _orientation == Orientation.Horizontal);

        protected override void AlignChildren(Graphics g) { }
    }

    /// <summary>Children stacked one below the other (side by side when Orientation is Horizontal).</summary>
    public class StackPanel : ColumnPanel
    {
        public StackPanel() { }
        public StackPanel(Style style) : base(style) { }

        /// <summary>A stack panel laying its children side by side (horizontal) or one below the other.</summary>
        public StackPanel(Style style, bool horizontal) : base(style)
        {
            Orientation = horizontal ? Orientation.Horizontal : Orientation.Vertical;
        }
    }

    /// <summary>Children in rows from left to right; a child that does not fit starts a new row.</summary>
    public class FlowPanel : BasePanel
    {
        Orientation _orientation = Orientation.Horizontal;

        public FlowPanel() { }
        public FlowPanel(Style style) : base(style) { }

        /// <summary>Horizontal: rows wrap at the right edge; Vertical: columns wrap at the bottom.</summary>
        public Orientation Orientation
        {
            get => _orientation;
            set { if (_orientation != value) { _orientation = value; SetDirty(); } }
        }

        protected override void LayoutChildren(Graphics g)
        {
            bool horizontal = _orientation == Orientation.Horizontal;
            var s = RenderStyle;
            Size spacing = s.ChildSpacing;
            Rectangle cb = ContentBounds;
            bool fixedMain = horizontal ? (!AutoWidth || _arranging) : (!AutoHeight || _arranging);
            int limit = horizontal ? cb.Width : cb.Height;
            bool rtl = horizontal && RightToLeft;
            var kids = new List<Element>(VisibleChildren());
            foreach (var c in kids) if (c.IsDirty) c.Layout(g);

            int main = 0, crossPos = 0, lineCross = 0, maxMain = 0;
            var line = new List<Element>();
            var placed = new List<(Element e, int m, int c)>();
            foreach (var c in kids)
            {
                int len = horizontal ? c.Width : c.Height;
                int clen = horizontal ? c.Height : c.Width;
                if (fixedMain && line.Count > 0 && main + len > limit)
                {
                    crossPos += lineCross + (horizontal ? spacing.Height : spacing.Width);
                    main = 0; lineCross = 0; line.Clear();
                }
                placed.Add((c, main, crossPos));
                line.Add(c);
                main += len;
                maxMain = Math.Max(maxMain, main);
                main += horizontal ? spacing.Width : spacing.Height;
                lineCross = Math.Max(lineCross, clen);
            }
            int total = crossPos + lineCross;
            SizeToContent(g, false, horizontal ? new Size(maxMain, total) : new Size(total, maxMain));
            cb = ContentBounds;
            foreach (var (e, m, c) in placed)
            {
                Point p = horizontal
                    ? new Point(rtl ? cb.Right - m - e.Width : cb.X + m, cb.Y + c)
                    : new Point(cb.X + c, cb.Y + m);
                e.Location = p;
            }
        }

        protected override void AlignChildren(Graphics g) { }
    }

    /// <summary>Children docked to the edges of the content area in the order they were added; Fill
    /// children (and children added without a dock) take the space that is left.</summary>
    public class DockPanel : BasePanel
    {
        readonly Dictionary<Element, DockStyle> _docks = new Dictionary<Element, DockStyle>();

        public DockPanel() { }
        public DockPanel(Style style) : base(style) { }

        public void AddChild(Element element, DockStyle dock)
        {
            _docks[element] = dock;
            Children.Add(element);
        }

        public void SetDock(Element element, DockStyle dock)
        {
            if (element == null) return;
            _docks[element] = dock;
            SetDirty();
        }

        public DockStyle GetDock(Element element) =>
            element != null && _docks.TryGetValue(element, out DockStyle d) ? d : DockStyle.Fill;

        DockStyle Dock(Element e, bool rtl)
        {
            var d = GetDock(e);
            if (d == DockStyle.None) d = DockStyle.Fill;
            if (rtl && d == DockStyle.Left) return DockStyle.Right;
            if (rtl && d == DockStyle.Right) return DockStyle.Left;
            return d;
        }

        protected override void LayoutChildren(Graphics g)
        {
            bool rtl = RightToLeft;
            var kids = new List<Element>(VisibleChildren());
            foreach (var c in kids) if (c.IsDirty) c.Layout(g);

            // desired size, from the innermost child outwards
            Size need = Size.Empty;
            for (int i = kids.Count - 1; i >= 0; i--)
            {
                var c = kids[i];
                switch (Dock(c, rtl))
                {
                    case DockStyle.Left: case DockStyle.Right:
                        need = new Size(need.Width + c.Width, Math.Max(need.Height, c.Height)); break;
                    case DockStyle.Top: case DockStyle.Bottom:
                        need = new Size(Math.Max(need.Width, c.Width), need.Height + c.Height); break;
                    default:
                        need = new Size(Math.Max(need.Width, c.Width), Math.Max(need.Height, c.Height)); break;
                }
            }
            SizeToContent(g, false, need);

            Rectangle rest = ContentBounds;
            var fills = new List<Element>();
            foreach (var c in kids)
            {
                Rectangle r;
                switch (Dock(c, rtl))
                {
                    case DockStyle.Top:
                        r = new Rectangle(rest.X, rest.Y, rest.Width, Math.Min(c.Height, Math.Max(0, rest.Height)));
                        rest = new Rectangle(rest.X, rest.Y + r.Height, rest.Width, Math.Max(0, rest.Height - r.Height));
                        break;
                    case DockStyle.Bottom:
                        r = new Rectangle(rest.X, rest.Bottom - Math.Min(c.Height, rest.Height), rest.Width, Math.Min(c.Height, rest.Height));
                        rest = new Rectangle(rest.X, rest.Y, rest.Width, Math.Max(0, rest.Height - r.Height));
                        break;
                    case DockStyle.Left:
                        r = new Rectangle(rest.X, rest.Y, Math.Min(c.Width, Math.Max(0, rest.Width)), rest.Height);
                        rest = new Rectangle(rest.X + r.Width, rest.Y, Math.Max(0, rest.Width - r.Width), rest.Height);
                        break;
                    case DockStyle.Right:
                        r = new Rectangle(rest.Right - Math.Min(c.Width, rest.Width), rest.Y, Math.Min(c.Width, rest.Width), rest.Height);
                        rest = new Rectangle(rest.X, rest.Y, Math.Max(0, rest.Width - r.Width), rest.Height);
                        break;
                    default:
                        fills.Add(c);
                        continue;
                }
                if (r.Size != c.Size) c.Arrange(g, r); else c.Location = r.Location;
            }
            foreach (var c in fills)
                if (rest.Size != c.Size) c.Arrange(g, rest); else c.Location = rest.Location;
        }

        protected override void AlignChildren(Graphics g) { }
    }
}
