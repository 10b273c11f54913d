// Stand-in for the tree view library's check list (C1.Win.TreeView.C1CheckList) and the tree view it
// shows its items in (C1TreeView, C1TreeNode): a list of items with check boxes, an optional
// "Select all" row above them, checked items kept in SelectedItems in the order they were checked
// (changes raised as collection changes, batched into one Reset while selection is suspended), item
// styles per state applied through ApplyItemStyles, and keyboard moves and toggling in the tree.
// Written from the parts' callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.TreeView.Styles;

namespace C1.Win.TreeView
{
    public enum SelectionMode { None, One, Multiple }

    public class C1CheckListEventArgs : EventArgs
    {
        public C1CheckListEventArgs(C1CheckListItem item) { Item = item; }
        public C1CheckListItem Item { get; }
    }

    public class C1CheckListItemStylesEventArgs : EventArgs
    {
        public C1CheckListItemStylesEventArgs(C1CheckListItem item, CheckListItemStyles styles) { Item = item; ItemStyles = styles; }
        public C1CheckListItem Item { get; }
        public CheckListItemStyles ItemStyles { get; }
    }

    /// <summary>One item of a check list: its value (shown as text) and its checked and enabled states.</summary>
    public class C1CheckListItem
    {
        object _value;
        bool _selected;
        bool _enabled = true;

        public C1CheckListItem(object value) { _value = value; }

        internal C1CheckList Owner { get; set; }
        internal C1TreeNode Node { get; set; }

        public object Value
        {
            get => _value;
            set
            {
                if (Equals(_value, value)) return;
                _value = value;
                Owner?.OnItemValueChanged(this);
            }
        }

        public string DisplayText => _value?.ToString() ?? string.Empty;

        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected == value) return;
                _selected = value;
                Owner?.OnItemSelectedChanged(this);
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set { _enabled = value; Owner?.UpdateRow(this); }
        }

        /// <summary>Drops the styles given to this item and shows the list's own.</summary>
        public void ResetStyles() => Owner?.RaiseApplyItemStyles(this);

        public override string ToString() => DisplayText;
    }

    public class C1CheckListItemCollection : IEnumerable<C1CheckListItem>, INotifyCollectionChanged
    {
        readonly List<C1CheckListItem> _items = new List<C1CheckListItem>();
        readonly C1CheckList _owner;

        internal C1CheckListItemCollection(C1CheckList owner) { _owner = owner; }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => _items.Count;
        public C1CheckListItem this[int index] => _items[index];

        /// <summary>The index of an item, or of the first item holding the value.</summary>
        public int IndexOf(object itemOrValue)
        {
            int i = itemOrValue is C1CheckListItem item ? _items.IndexOf(item) : -1;
            return i > -1 ? i : _items.FindIndex(x => Equals(x.Value, itemOrValue));
        }

        public bool Contains(object itemOrValue) => IndexOf(itemOrValue) > -1;

        public C1CheckListItem Add(object itemOrValue)
        {
            Insert(_items.Count, itemOrValue);
            return _items[_items.Count - 1];
        }

        public void Insert(int index, object itemOrValue)
        {
            var item = itemOrValue as C1CheckListItem ?? new C1CheckListItem(itemOrValue);
            item.Owner = _owner;
            _items.Insert(index, item);
            _owner.OnItemsChanged();
            if (item.Selected) _owner.OnItemSelectedChanged(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public void Remove(object itemOrValue)
        {
            int index = IndexOf(itemOrValue);
            if (index < 0) return;
            var item = _items[index];
            item.Selected = false;
            _items.RemoveAt(index);
            item.Owner = null;
            if (item.Node != null) item.Node.ParentCollection = null;
            _owner.OnItemsChanged();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void Clear()
        {
            _owner.SelectedItems.Clear();
            foreach (var item in _items)
            {
                item.Owner = null;
                if (item.Node != null) item.Node.ParentCollection = null;
            }
            _items.Clear();
            _owner.OnItemsChanged();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<C1CheckListItem> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>The checked items of a check list, in the order they were checked.</summary>
    public class C1CheckListSelectedItems : IEnumerable<C1CheckListItem>, INotifyCollectionChanged
    {
        internal readonly List<C1CheckListItem> List = new List<C1CheckListItem>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int IndexOf(C1CheckListItem item) => List.IndexOf(item);
        public C1CheckListItem[] ToArray() => List.ToArray();

        /// <summary>Unchecks every item.</summary>
        public void Clear()
        {
            foreach (var item in List.ToArray()) item.Selected = false;
        }

        /// <summary>Checks the items.</summary>
        public void AddRange(IEnumerable<C1CheckListItem> items)
        {
            foreach (var item in items) item.Selected = true;
        }

        internal void Raise(NotifyCollectionChangedEventArgs e) => CollectionChanged?.Invoke(this, e);

        public IEnumerator<C1CheckListItem> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();
    }

    /// <summary>A row of the tree: the item it shows and the element that shows it.</summary>
    public class C1TreeNode
    {
        internal C1TreeNode(C1CheckListItem item, CheckButtonElement element) { Item = item; Element = element; }
        internal C1CheckListItem Item { get; }
        internal CheckButtonElement Element { get; }
        /// <summary>The list the node stands in; null once it left the tree.</summary>
        public object ParentCollection { get; internal set; }
        public bool Selected => Item.Selected;
    }

    /// <summary>The view of a check list: a column of check rows; Up/Down/PageUp/PageDown/Home/End move
    /// the focus between the visible rows, Enter and Space toggle the focused one.</summary>
    public class C1TreeView : XView
    {
        internal C1CheckList Owner { get; set; }

        public C1TreeNode GetFocusedNode() => NodeOf(FocusedElement);

        public C1TreeNode GetNodeAtPoint(Point point) => NodeOf(HitTest(point));

        C1TreeNode NodeOf(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is CheckButtonElement && Owner != null)
                    foreach (var item in Owner.Items)
                        if (item.Node != null && item.Node.Element == e) return item.Node;
            return null;
        }

        public void RaiseApplyNodeStyles(C1TreeNode node) => Owner?.RaiseApplyItemStyles(node.Item);

        public void RaiseKeyDown(KeyEventArgs e) => OnKeyDown(e);

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || Element == null) return;
            var rows = Element.Children.Cast<Element>().Select(r => r is CheckButtonElement ? r : (r.HasChildren ? r.Children[0] : null))
                .Where(r => r != null && r.Visible && r.Parent.Visible).ToList();
            if (rows.Count == 0) return;
            int i = rows.IndexOf(FocusedElement);
            int page = Math.Max(1, ClientSize.Height / Math.Max(1, rows[rows.Count - 1].Height));
            switch (e.KeyCode)
            {
                case Keys.Down: i = Math.Min(rows.Count - 1, i + 1); break;
                case Keys.Up: i = Math.Max(0, i - 1); break;
                case Keys.Next: i = Math.Min(rows.Count - 1, i + page); break;
                case Keys.Prior: i = Math.Max(0, i - page); break;
                case Keys.Home: i = 0; break;
                case Keys.End: i = rows.Count - 1; break;
                case Keys.Return:
                case Keys.Space:
                    if (i > -1) ((CheckButtonElement)rows[i]).PerformClick();
                    e.Handled = true;
                    return;
                default: return;
            }
            Focus(rows[i]);
            ScrollIntoView(rows[i]);
            Invalidate();
            e.Handled = true;
        }
    }

    /// <summary>A list of check boxes shown in a C1TreeView (Controls[0]).</summary>
    public class C1CheckList : Control
    {
        readonly C1TreeView _view;
        readonly StackPanel _root;
        readonly RowPanel _header;
        readonly CheckButtonElement _selectAll;
        CheckListStyles _styles = new CheckListStyles();
        BorderStyle _borderStyle = BorderStyle.FixedSingle;
        int _suspend;
        bool _changedWhileSuspended;
        bool _updating;

        public C1CheckList()
        {
            Items = new C1CheckListItemCollection(this);
            SelectedItems = new C1CheckListSelectedItems();
            _selectAll = new CheckButtonElement { Text = "Select all" };
            _selectAll.CheckedChanged += (s, e) => { if (!_updating) SelectAll(_selectAll.Checked); };
            _header = new RowPanel();
            _header.Children.Add(_selectAll);
            _header.Visible = false;
            _root = new StackPanel();
            _root.Children.Add(_header);
            _view = new C1TreeView { Owner = this, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, Element = _root };
            _view.BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(_view);
            BackColor = SystemColors.Window;
        }

        public C1CheckListItemCollection Items { get; }
        public C1CheckListSelectedItems SelectedItems { get; }
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Multiple;

        public bool ShowSelectAll
        {
            get => _header.Visible;
            set { _header.Visible = value; _root.SetDirty(true); _view.Invalidate(); }
        }

        public CheckListStyles Styles => _styles;

        public BorderStyle BorderStyle
        {
            get => _borderStyle;
            set { _borderStyle = value; _view.BorderStyle = value; }
        }

        /// <summary>Raised when an item's value changes.</summary>
        public event EventHandler<C1CheckListEventArgs> ItemValueChanged;

        /// <summary>Raised when the styles of an item are made, so they can be changed.</summary>
        public event EventHandler<C1CheckListItemStylesEventArgs> ApplyItemStyles;

        public void SuspendSelection() => _suspend++;

        /// <summary>Ends a batch of selection changes; one Reset tells of them all.</summary>
        public void ResumeSelection()
        {
            if (_suspend > 0 && --_suspend == 0 && _changedWhileSuspended)
            {
                _changedWhileSuspended = false;
                SelectedItems.Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>Makes the styles of the item (the list's own, given to ApplyItemStyles) and shows them.</summary>
        public void RaiseApplyItemStyles(C1CheckListItem item)
        {
            if (item?.Node == null) return;
            var styles = new CheckListItemStyles();
            styles.CopyFrom(_styles);
            OnApplyItemStyles(new C1CheckListItemStylesEventArgs(item, styles));
            var s = item.Node.Element.Style;
            var state = item.Enabled ? styles.Default : styles.Disabled;
            s.BackColor = state.BackColor;
            s.ForeColor = state.ForeColor;
            s.Hot.BackColor = (item.Selected ? styles.HotSelected : styles.Hot).BackColor;
            s.Hot.ForeColor = (item.Selected ? styles.HotSelected : styles.Hot).ForeColor;
            if (styles.Font != null) s.Font = styles.Font;
            item.Node.Element.SetDirty(true);
            _view.Invalidate();
        }

        protected virtual void OnApplyItemStyles(C1CheckListItemStylesEventArgs e) => ApplyItemStyles?.Invoke(this, e);

        /// <summary>Focuses the item's row.</summary>
        public void Focus(C1CheckListItem item)
        {
            if (item?.Node == null) return;
            _view.Focus(item.Node.Element);
            _view.ScrollIntoView(item.Node.Element);
            _view.Invalidate();
        }

        public virtual void ThemeChanged(object theme) { }

        public bool ShouldSerializeStyles() => !_styles.IsDefault;

        public void ResetStyles()
        {
            _styles = new CheckListStyles();
            foreach (var item in Items) RaiseApplyItemStyles(item);
        }

        void SelectAll(bool check)
        {
            SuspendSelection();
            foreach (var item in Items)
                if (item.Enabled) item.Selected = check;
            ResumeSelection();
        }

        internal void OnItemValueChanged(C1CheckListItem item)
        {
            UpdateRow(item);
            ItemValueChanged?.Invoke(this, new C1CheckListEventArgs(item));
        }

        internal void OnItemSelectedChanged(C1CheckListItem item)
        {
            int index = SelectedItems.List.IndexOf(item);
            NotifyCollectionChangedEventArgs e = null;
            if (item.Selected && index < 0)
            {
                SelectedItems.List.Add(item);
                e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, SelectedItems.List.Count - 1);
            }
            else if (!item.Selected && index > -1)
            {
                SelectedItems.List.RemoveAt(index);
                e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index);
            }
            UpdateRow(item);
            if (e == null) return;
            if (_suspend > 0) _changedWhileSuspended = true;
            else SelectedItems.Raise(e);
        }

        /// <summary>Shows the item's text and states in its row.</summary>
        internal void UpdateRow(C1CheckListItem item)
        {
            if (item.Node == null) return;
            _updating = true;
            item.Node.Element.Text = item.DisplayText;
            item.Node.Element.Checked = item.Selected;
            item.Node.Element.Enabled = item.Enabled;
            _selectAll.Checked = Items.Count > 0 && Items.All(x => x.Selected || !x.Enabled);
            _updating = false;
            RaiseApplyItemStyles(item);
        }

        /// <summary>Builds a row for each item (the header row stays first).</summary>
        internal void OnItemsChanged()
        {
            while (_root.Children.Count > 1)
                _root.Children.RemoveAt(_root.Children.Count - 1);
            foreach (var item in Items)
            {
                var row = new CheckButtonElement { Style = new Style() };
                row.Style.HorizontalAlignment = Alignment.Near;
                var node = new C1TreeNode(item, row) { ParentCollection = Items };
                item.Node = node;
                row.CheckedChanged += (s, e) => { if (!_updating) item.Selected = row.Checked; };
                _root.Children.Add(row);
                UpdateRow(item);
            }
            _root.SetDirty(true);
            _view.Invalidate();
        }
    }
}

namespace C1.Win.TreeView.Styles
{
    /// <summary>Colours of one state of a check list item.</summary>
    public class ItemStyle
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }

        internal void CopyFrom(ItemStyle s) { BackColor = s.BackColor; ForeColor = s.ForeColor; }
        internal bool IsDefault(ItemStyle d) => BackColor == d.BackColor && ForeColor == d.ForeColor;
    }

    /// <summary>The header ("Select all") row's look.</summary>
    public class HeaderStyle : ItemStyle
    {
        public Font Font { get; set; }
        public Alignment HorizontalAlign { get; set; }
        public Alignment VerticalAlign { get; set; }
        public bool WordWrap { get; set; }
    }

    /// <summary>The looks of a check list item in each of its states.</summary>
    public class CheckListItemStyles
    {
        public ItemStyle Default { get; } = new ItemStyle { BackColor = SystemColors.Window, ForeColor = SystemColors.WindowText };
        public ItemStyle Disabled { get; } = new ItemStyle { BackColor = SystemColors.Window, ForeColor = SystemColors.GrayText };
        public ItemStyle Hot { get; } = new ItemStyle { BackColor = Color.FromArgb(229, 243, 255), ForeColor = SystemColors.WindowText };
        public ItemStyle HotSelected { get; } = new ItemStyle { BackColor = Color.FromArgb(204, 232, 255), ForeColor = SystemColors.WindowText };
        public ItemStyle Selected { get; } = new ItemStyle { BackColor = SystemColors.Highlight, ForeColor = SystemColors.HighlightText };
        public ItemStyle UnfocusedSelected { get; } = new ItemStyle { BackColor = SystemColors.Control, ForeColor = SystemColors.WindowText };
        public Font Font { get; set; }
        public Alignment HorizontalAlign { get; set; }
        public Alignment VerticalAlign { get; set; }
        public bool WordWrap { get; set; }

        IEnumerable<ItemStyle> States => new[] { Default, Disabled, Hot, HotSelected, Selected, UnfocusedSelected };

        internal void CopyFrom(CheckListItemStyles s)
        {
            foreach (var (d, src) in States.Zip(s.States, (a, b) => (a, b))) d.CopyFrom(src);
            Font = s.Font; HorizontalAlign = s.HorizontalAlign; VerticalAlign = s.VerticalAlign; WordWrap = s.WordWrap;
        }

        internal bool IsDefault
        {
            get
            {
                var d = new CheckListItemStyles();
                return States.Zip(d.States, (a, b) => a.IsDefault(b)).All(x => x) && Font == null;
            }
        }
    }

    /// <summary>The looks of a check list: its items, check boxes and header row.</summary>
    public class CheckListStyles : CheckListItemStyles
    {
        public Color CheckBoxColor { get; set; }
        public HeaderStyle Header { get; } = new HeaderStyle { BackColor = SystemColors.Window, ForeColor = SystemColors.WindowText };
    }
}
