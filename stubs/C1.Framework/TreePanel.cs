// Stand-in for C1.Framework's TreePanel and TreeRow: a list of rows that can hold child rows, shown
// indented under their parent while it is expanded, each with an expand button, an optional check box
// and the row's own content elements. Written from the parts' callers.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>The child rows of a tree panel or of a row.</summary>
    public class TreeRowCollection : Collection<TreeRow>
    {
        readonly TreeRow _parent;
        readonly TreePanel _panel;

        internal TreeRowCollection(TreeRow parent, TreePanel panel)
        {
            _parent = parent;
            _panel = panel;
        }

        TreePanel Panel => _panel ?? _parent?.Panel;

        protected override void InsertItem(int index, TreeRow item)
        {
            base.InsertItem(index, item);
            item.ParentRow = _parent;
            item.OwnerPanel = Panel;
            Panel?.Rebuild();
        }

        protected override void RemoveItem(int index)
        {
            var r = this[index];
            base.RemoveItem(index);
            r.ParentRow = null;
            Panel?.Rebuild();
        }

        protected override void ClearItems()
        {
            foreach (var r in this) r.ParentRow = null;
            base.ClearItems();
            Panel?.Rebuild();
        }
    }

    /// <summary>Whether and how the lines joining rows to their parent are drawn.</summary>
    public class TreeLineSettings
    {
        readonly TreePanel _panel;
        bool _visible;
        Color _color = SystemColors.GrayText;

        internal TreeLineSettings(TreePanel panel) { _panel = panel; }

        public bool Visible { get => _visible; set { _visible = value; _panel.Invalidate(); } }
        public Color Color { get => _color; set { _color = value; _panel.Invalidate(); } }
    }

    /// <summary>A row of a tree panel: its content elements (its children), an expand button shown when
    /// it has child rows, a check box when the panel shows them, and its child rows.</summary>
    public class TreeRow : Element
    {
        TreeRowCollection _rows;
        bool _expanded;
        ButtonElement _expand;
        CheckBoxButtonElement _check;
        internal TreePanel OwnerPanel;

        public TreeRow()
        {
            Style = new Style { ChildSpacing = new Size(2, 0), VerticalAlignment = Alignment.Center };
        }

        public TreeRowCollection Rows => _rows ?? (_rows = new TreeRowCollection(this, null));
        public TreeRow ParentRow { get; internal set; }

        internal TreePanel Panel => OwnerPanel ?? ParentRow?.Panel;

        /// <summary>Depth of the row (0 for a top row).</summary>
        public int Level => ParentRow == null ? 0 : ParentRow.Level + 1;

        public bool Expanded
        {
            get => _expanded;
            set
            {
                if (_expanded == value) return;
                _expanded = value;
                _expand?.Invalidate();
                Panel?.Rebuild();
            }
        }

        /// <summary>Toggles Expanded when clicked.</summary>
        public ButtonElement ExpandButton
        {
            get
            {
                if (_expand == null)
                {
                    _expand = new ExpanderButton(this) { Style = new Style() };
                    _expand.Click += (s, e) => Expanded = !Expanded;
                }
                return _expand;
            }
        }

        public CheckBoxButtonElement CheckBox => _check ?? (_check = GetCheckBoxElement());

        /// <summary>Creates the row's check box.</summary>
        protected virtual CheckBoxButtonElement GetCheckBoxElement() => new CheckBoxButtonElement();

        bool IsPart(Element e) => e != null && (e == _expand || e == _check);

        protected override void LayoutChildren(Graphics g)
        {
            // the expand button and the check box follow the content elements
            if (!Children.Contains(ExpandButton)) Children.Add(ExpandButton);
            bool showCheck = Panel?.ShowCheckBoxes ?? false;
            if (showCheck && !Children.Contains(CheckBox)) Children.Add(CheckBox);
            if (_check != null) _check.Visible = showCheck;
            _expand.Visible = true;
            _expand.Enabled = _rows != null && _rows.Count > 0;

            int indent = ScaleToDeviceDPI(16);
            Rectangle cb = ContentBounds;
            int x = Level * indent;
            var s = RenderStyle;
            int spacing = s.ChildSpacing.Width;
            int h = 0;
            foreach (Element c in Children)
                if (c != null && c.Visible) { if (c.IsDirty) c.Layout(g); if (!IsPart(c)) h = Math.Max(h, c.Height); }
            h = Math.Max(h, indent);
            _expand.Arrange(g, new Rectangle(cb.X + x, cb.Y + (h - indent) / 2, indent, indent));
            x += indent + spacing;
            if (showCheck)
            {
                _check.Location = new Point(cb.X + x, cb.Y + (h - _check.Height) / 2);
                x += _check.Width + spacing;
            }
            foreach (Element c in Children)
            {
                if (c == null || !c.Visible || IsPart(c)) continue;
                c.Location = new Point(cb.X + x, cb.Y + (h - c.Height) / 2);
                x += c.Width + spacing;
            }
            SizeToContent(g, false, new Size(Math.Max(0, x - spacing), h));
        }

        protected override void AlignChildren(Graphics g) { }

        public override void Render(Graphics g, Rectangle r)
        {
            base.Render(g, r);
            var p = Panel;
            if (p == null || !p.TreeLine.Visible || Level == 0) return;
            int indent = ScaleToDeviceDPI(16);
            int x = r.X + ContentBounds.X + (Level - 1) * indent + indent / 2;
            using (var pen = new Pen(p.TreeLine.Color) { DashStyle = DashStyle.Dot })
            {
                g.DrawLine(pen, x, r.Y, x, r.Y + r.Height / 2);
                g.DrawLine(pen, x, r.Y + r.Height / 2, x + indent / 2, r.Y + r.Height / 2);
            }
        }

        sealed class ExpanderButton : ButtonElement
        {
            readonly TreeRow _row;

            public ExpanderButton(TreeRow row) { _row = row; }

            public override void OnKeyUp(KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Space && IsEnabled) { _row.Expanded = !_row.Expanded; e.Handled = true; return; }
                base.OnKeyUp(e);
            }

            protected override void OnClick()
            {
                base.OnClick();
            }

            public override void RenderContent(Graphics g, Rectangle r)
            {
                if (!IsEnabled) return;
                int s = Math.Max(2, Math.Min(r.Width, r.Height) / 4);
                var c = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
                Point[] pts = _row.Expanded
                    ? new[] { new Point(c.X - s, c.Y - s / 2), new Point(c.X + s, c.Y - s / 2), new Point(c.X, c.Y + s / 2) }
                    : new[] { new Point(c.X - s / 2, c.Y - s), new Point(c.X - s / 2, c.Y + s), new Point(c.X + s / 2, c.Y) };
                using (var br = new SolidBrush(GetForeColor(this, true))) g.FillPolygon(br, pts);
            }
        }
    }

    /// <summary>Rows and their expanded child rows, one below the other.</summary>
    public class TreePanel : BasePanel
    {
        TreeRowCollection _rows;
        GridColumnCollection _cols;
        bool _showCheckBoxes;

        public TreePanel()
        {
            TreeLine = new TreeLineSettings(this);
        }

        /// <summary>The top rows.</summary>
        public TreeRowCollection Rows => _rows ?? (_rows = new TreeRowCollection(null, this));

        public GridColumnCollection Columns => _cols ?? (_cols = new GridColumnCollection(null));

        public TreeLineSettings TreeLine { get; }

        public bool ShowCheckBoxes
        {
            get => _showCheckBoxes;
            set { _showCheckBoxes = value; foreach (Element c in Children) c?.SetDirty(); SetDirty(); }
        }

        bool _rebuilding;

        /// <summary>Rows taken out of the children by a caller leave the tree.</summary>
        internal override void OnChildrenChanged()
        {
            if (_rebuilding || _rows == null) return;
            for (int i = _rows.Count - 1; i >= 0; i--)
                if (!Children.Contains(_rows[i])) { _rebuilding = true; try { _rows.RemoveAt(i); } finally { _rebuilding = false; } }
        }

        /// <summary>Puts the shown rows (the top rows and the children of expanded rows) in display order.</summary>
        internal void Rebuild()
        {
            if (_rebuilding) return;
            _rebuilding = true;
            try { RebuildCore(); }
            finally { _rebuilding = false; }
        }

        void RebuildCore()
        {
            var shown = new System.Collections.Generic.List<TreeRow>();
            void Add(TreeRowCollection rows, bool visible)
            {
                foreach (var r in rows)
                {
                    r.OwnerPanel = this;
                    if (visible) shown.Add(r);
                    Add(r.Rows, visible && r.Expanded);
                }
            }
            Add(Rows, true);
            var current = new System.Collections.Generic.List<Element>();
            foreach (Element c in Children) current.Add(c);
            bool same = current.Count == shown.Count;
            for (int i = 0; same && i < shown.Count; i++) same = current[i] == shown[i];
            if (same) return;
            foreach (var c in current) if (!shown.Contains((TreeRow)c)) Children.Remove(c);
            for (int i = 0; i < shown.Count; i++)
            {
                if (i < Children.Count && Children[i] == shown[i]) continue;
                Children.Insert(i, shown[i]);
            }
            SetDirty();
        }

        protected override void LayoutChildren(Graphics g) => StackLayout(g, false);

        protected override void AlignChildren(Graphics g) { }
    }
}
