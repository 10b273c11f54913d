// The grid's frame: the control that hosts the splits, owns the styles and forwards mouse, keys and
// paint to its views (missing from the part; written from what the views, styles and the split
// coordinator call).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using C1.Win.TrueDBGrid.Styles;

namespace C1.Win.TrueDBGrid.BaseGrid
{
    /// <summary>Keys of the grid's own cursors (see Frame.CursorTable).</summary>
    internal enum CursorKeys
    {
        /// <summary>Selects a whole row.</summary>
        b,
        /// <summary>Restores a hidden neighbour column or field.</summary>
        ColumnSplit,
        /// <summary>Selects a whole column.</summary>
        e,
    }

    [ToolboxItem(false)]
    public class Frame : Control
    {
        private static Hashtable cursorTable;
        internal readonly StyleFactory controlInfoData = new StyleFactory();
        private readonly SplitCollection splits;
        private readonly GridStyleCollection styles;
        private readonly ImageCollection images = new ImageCollection();
        private readonly ArrayList gridDropdowns = new ArrayList();
        private FlatModeEnum flatMode = FlatModeEnum.Standard;
        private XpHeaderDrawer drawStyleXp;

        internal Frame()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            splits = new SplitCollection(this);
            styles = new GridStyleCollection(this);
        }

        /// <summary>The grid's cursors by CursorKeys.</summary>
        internal static Hashtable CursorTable
        {
            get
            {
                if (cursorTable == null)
                {
                    cursorTable = new Hashtable
                    {
                        [CursorKeys.b] = Cursors.PanEast,
                        [CursorKeys.e] = Cursors.PanSouth,
                        [CursorKeys.ColumnSplit] = Cursors.VSplit,
                    };
                }
                return cursorTable;
            }
        }

        /// <summary>Key text of a hierarchical row: its keys up to the given level.</summary>
        internal static string cv(int[] keys, int level)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i <= level && i < keys.Length; i++)
                sb.Append(keys[i]).Append('.');
            return sb.ToString();
        }

        public SplitCollection Splits => splits;
        public GridStyleCollection Styles => styles;
        internal ImageCollection Images => images;
        internal ArrayList GridDropdowns => gridDropdowns;

        /// <summary>Collects the drop-downs on the grid's form into GridDropdowns.</summary>
        internal void CopyToCollection()
        {
            gridDropdowns.Clear();
            Control root = TopLevelControl ?? Parent;
            if (root != null)
                Collect(root);
        }

        private void Collect(Control c)
        {
            foreach (Control child in c.Controls)
            {
                if (child is C1TrueDBDropdown d)
                    gridDropdowns.Add(d);
                Collect(child);
            }
        }

        public FlatModeEnum FlatMode
        {
            get => flatMode;
            set { flatMode = value; ViewManagerBase?.SetFlatModeAll(value); Invalidate(); }
        }

        /// <summary>Draws system-look headers when visual styles are on.</summary>
        internal XpHeaderDrawer DrawStyleXp
        {
            get
            {
                if (drawStyleXp == null && Application.RenderWithVisualStyles)
                    drawStyleXp = new XpHeaderDrawer();
                return drawStyleXp;
            }
        }

        internal virtual ViewSplitCoordinator ViewManagerBase => null;

        /// <summary>Whether the filter bar shows in any split.</summary>
        internal bool IsFilterRowVisible()
        {
            foreach (View v in splits)
                if (v.FilterBar)
                    return true;
            return false;
        }

        internal bool CanTabAcrossSplits { get; set; }
        internal virtual bool AddNewRowVisible => false;
        internal bool IsRightToLeftLayout => RightToLeft == RightToLeft.Yes;

        /// <summary>Space between adjacent splits (width between columns, height between rows).</summary>
        internal Size SplitDividerSize { get; set; } = new Size(4, 4);

        /// <summary>The area the splits share.</summary>
        internal virtual Rectangle ViewBounds => ClientRectangle;

        /// <summary>A new split of the same kind as the source.</summary>
        internal virtual View CreateView(View source) => new Split(source);

        /// <summary>Rebuilds the views from the data source.</summary>
        internal virtual void Rebind()
        {
        }

        public event EventHandler SplitAdded;
        public event EventHandler SplitRemoved;
        public event EventHandler ActiveViewChanged;

        internal virtual void OnSplitAdded(EventArgs e)
        {
            SplitAdded?.Invoke(this, e);
            PerformLayout();
            Invalidate();
        }

        internal virtual void OnSplitRemoved(EventArgs e)
        {
            SplitRemoved?.Invoke(this, e);
            PerformLayout();
            Invalidate();
        }

        internal virtual void OnActiveViewChanged(EventArgs e)
        {
            ActiveViewChanged?.Invoke(this, e);
            Invalidate();
        }
    }

    /// <summary>Paints header cells with the system theme.</summary>
    internal class XpHeaderDrawer
    {
        internal void Draw(Graphics g, Rectangle r, DrawFillMode mode)
        {
            VisualStyleElement e = mode == DrawFillMode.Hot ? VisualStyleElement.Header.Item.Hot :
                mode == DrawFillMode.Pressed ? VisualStyleElement.Header.Item.Pressed : VisualStyleElement.Header.Item.Normal;
            if (VisualStyleRenderer.IsElementDefined(e))
                new VisualStyleRenderer(e).DrawBackground(g, r);
            else
                ControlPaint.DrawButton(g, r, mode == DrawFillMode.Pressed ? ButtonState.Pushed : ButtonState.Normal);
        }
    }

    /// <summary>Images the styles of a grid refer to by index.</summary>
    internal class ImageCollection : CollectionBase
    {
        internal Image this[int index] => (Image)InnerList[index];

        internal int getImageNameIndex(Image image)
        {
            int i = InnerList.IndexOf(image);
            if (i < 0)
                i = InnerList.Add(image);
            return i;
        }
    }
}

namespace C1.Win.TrueDBGrid
{
    using C1.Win.TrueDBGrid.BaseGrid;

    /// <summary>The splits of a grid, in rows (horizontal splits) and columns (vertical splits).</summary>
    public class SplitCollection : CollectionBase
    {
        private readonly Frame owner;

        internal SplitCollection(Frame owner)
        {
            this.owner = owner;
        }

        public int NumberHorizontalSplits { get; internal set; } = 1;
        public int NumberVerticalSplits { get; internal set; } = 1;

        public Split this[int index] => (Split)InnerList[index];

        public Split this[int row, int col] => GetSplit(row, col);

        internal Split GetSplit(int row, int col) => (Split)InnerList[row * NumberVerticalSplits + col];

        internal int Add(View view) => InnerList.Add(view);

        internal void Insert(int index, View view) => InnerList.Insert(index, view);

        public int IndexOf(Split split) => InnerList.IndexOf(split);

        internal int IndexOf(View view) => InnerList.IndexOf(view);

        internal void Reset()
        {
            InnerList.Clear();
            NumberHorizontalSplits = NumberVerticalSplits = 1;
        }
    }

    /// <summary>The named styles of a grid; the built-in ones cannot be renamed or removed.</summary>
    public class GridStyleCollection : CollectionBase
    {
        private readonly Frame owner;

        internal GridStyleCollection(Frame owner)
        {
            this.owner = owner;
        }

        public Style this[int index] => (Style)InnerList[index];

        public Style this[string name]
        {
            get
            {
                foreach (Style s in InnerList)
                    if (s.Name == name)
                        return s;
                return null;
            }
        }

        /// <summary>A built-in style: a named element of the grid with the given parent.</summary>
        internal Style AddBuiltIn(string name, Style parent)
        {
            StyleElement e = parent == null
                ? owner.controlInfoData.Register(new StyleElement(owner.controlInfoData, name, null))
                : owner.controlInfoData.copyFrom(name, parent.GetElement());
            Style s = new Style(e, owner) { isBuiltIn = true };
            InnerList.Add(s);
            return s;
        }

        /// <summary>Adds a new style inheriting from the "Normal" style.</summary>
        public Style Add(string name)
        {
            if (this[name] != null)
                throw new ArgumentException(Localization.DesignStrings.InvalidOrDuplicateName);
            Style s = Style.CreateChild(name, this["Normal"]);
            InnerList.Add(s);
            return s;
        }

        public void Remove(string name)
        {
            Style s = this[name];
            if (s == null || s.isBuiltIn)
                return;
            InnerList.Remove(s);
            s.Dispose();
        }
    }
}
