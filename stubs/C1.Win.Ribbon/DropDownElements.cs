// Stand-in for the ribbon's drop-down elements (C1.Win.Ribbon.XRibbonDropDownBase and the elements of
// menus, split buttons, galleries, the filter box, collapsed groups, the application menu and the
// backstage button) and their panes (XRibbonDropDownPane, DropDownPane): an element with a header
// (image, text, arrow) that opens its pane in a popup window (DropDownBase) below or beside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Accessibility;
using C1.Win.Ribbon.Localization;

namespace C1.Win.Ribbon
{
    /// <summary>An element that opens a drop-down: its header shows the item, a click opens the pane in a popup.</summary>
    public abstract class XRibbonDropDownBase : XRibbonElement
    {
        readonly RowPanel _header = new RowPanel();
        readonly ImageElement _arrow = new ImageElement();
        XRibbonDropDownPane _pane;
        bool _arrowVisible = true;

        protected XRibbonDropDownBase(IRibbonItem item) : base(item)
        {
            HitTestable = true;
            Children.Add(_header);
        }

        /// <summary>The header part (image, text, arrow); keyboard selection makes it hot.</summary>
        internal Element HeaderElement => _header;

        internal bool ArrowVisible
        {
            get => _arrowVisible;
            set { _arrowVisible = value; UpdateContent(); }
        }

        internal override void UpdateContent()
        {
            var icon = RibbonItem as RibbonIconItem;
            PlaceParts(_header, icon?.SmallImage);
            if (_arrow.Parent != _header) _header.Children.Add(_arrow);
            _arrow.Visible = _arrowVisible;
            _arrow.Image = XStyleSet.LegacyStyle.GlyphSet.GetColored(StyleGlyph.DropDownArrow, Color.FromArgb(64, 64, 64), RightToLeft);
        }

        internal override void ApplyStyle(XStyleSet styleSet)
        {
            UpdateContent();
            Style = OpensToSide ? styleSet[XRibbonStyles.MenuItem] : styleSet[XRibbonStyles.Button];
            _header.Style = OpensToSide ? styleSet[XRibbonStyles.MenuItemInner] : styleSet[XRibbonStyles.ButtonInner];
        }

        /// <summary>The pane shown in the drop-down (made on first use).</summary>
        internal XRibbonDropDownPane PaneElement => _pane ?? (_pane = CreatePane());

        internal abstract XRibbonDropDownPane CreatePane();

        internal abstract DropDownBase CreateDropDownControl();

        /// <summary>The popup window of the drop-down (null until it first opens).</summary>
        internal DropDownBase DropDownControl { get; private set; }

        /// <summary>The popup window that lists the drop-down's rows (made when first asked for).</summary>
        internal DropDownBase RowList => DropDownControl ?? (DropDownControl = CreateDropDownControl());

        internal bool DroppedDown => DropDownControl != null && DropDownControl.IsOpen;

        /// <summary>The popup window the element itself sits in (null in the ribbon).</summary>
        internal DropDownBase ParentMenuBase => HostView?.FindForm() as DropDownBase;

        /// <summary>True when the element sits in a drop-down, so its own drop-down opens beside it.</summary>
        internal virtual bool OpensToSide => ParentMenuBase != null;

        /// <summary>True for the arrow part of a split item (its own drop-down has the owner's sizes).</summary>
        internal virtual bool IsSplitPart => false;

        /// <summary>True in the quick access toolbar (the stand-in ribbon has none).</summary>
        internal bool InQat => false;

        internal virtual DropDownAlignment DropDownAlignment => DropDownAlignment.Default;

        /// <summary>The colours, brushes, glyphs and constants of the element's look.</summary>
        internal RibbonStyle StyleSet => XStyleSet.LegacyStyle;

        /// <summary>True when the pane shows a header row.</summary>
        internal bool HasHeaderElement => PaneElement is DropDownPane p && !string.IsNullOrEmpty(p.Header.Text);

        /// <summary>Opens the drop-down below (or beside) the element.</summary>
        internal void OpenDropDown()
        {
            var view = HostView;
            if (view == null || DroppedDown) return;
            var popup = RowList;
            PrepareDropDown();
            popup.ShowPopup(view.RectangleToScreen(view.GetBounds(this)));
        }

        /// <summary>Puts the items into the pane before it opens.</summary>
        internal virtual void PrepareDropDown() { }

        /// <summary>Called when the drop-down has closed.</summary>
        internal virtual void OnDropDownClosed() { }

        internal void CloseDropDown()
        {
            if (DroppedDown) DropDownControl.ClosePopup(false);
        }

        internal override void CollapseDownPart() => CloseDropDown();

        /// <summary>A click opens the drop-down (a click just after it closed by that same press leaves it closed).</summary>
        public override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (DroppedDown) CloseDropDown();
            else if (DropDownControl == null || (DateTime.UtcNow - DropDownControl.ClosedAt).TotalMilliseconds > 300) OpenDropDown();
        }

        /// <summary>Right (left in right-to-left layout) opens a drop-down that opens to the side, Down one below.</summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && (e.KeyCode == Keys.Down || e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space))
            {
                OpenDropDown();
                e.Handled = true;
            }
        }
    }

    /// <summary>A drop-down with an editor part (a combo box).</summary>
    public abstract class DropDownButton : XRibbonDropDownBase
    {
        protected DropDownButton(IRibbonItem item) : base(item) { }

        internal bool IsDroppedDown => DroppedDown;
        internal virtual bool HasEditor => EditorControl != null;
        internal virtual Control EditorControl => null;

        /// <summary>True when the editor lost the keyboard (Escape then leaves the popup alone).</summary>
        internal bool ControlLostFocus => EditorControl != null && !EditorControl.ContainsFocus;

        internal bool IsStretched => OpensToSide;
        internal Element StretchElement => this;
        internal Element GetDropDownButtonElement() => HeaderElement;
    }

    /// <summary>The element of a menu: a header opening a pane of the menu's items.</summary>
    public class XRibbonMenu : XRibbonDropDownBase
    {
        public XRibbonMenu(RibbonMenu menu) : base(menu) { }

        public new RibbonMenu RibbonItem => (RibbonMenu)base.RibbonItem;

        internal bool IsStretched => OpensToSide;
        internal Element HotElement => this;

        /// <summary>Width of a drop-down of large items (used from 100 on).</summary>
        internal int MinItemsWidth => RibbonItem.LargeItemDropDownWidth;

        /// <summary>The most rows the drop-down shows before it scrolls (0: all).</summary>
        internal int MinItemsHeight => RibbonItem.MaxDropDownItems;

        internal override DropDownAlignment DropDownAlignment => RibbonItem.DropDownAlign;

        internal override XRibbonDropDownPane CreatePane() => new DropDownPane(this);
        internal override DropDownBase CreateDropDownControl() => new DropDownPopupHost(this);
    }

    /// <summary>The element of a split button: a button part and an arrow part that opens the menu.</summary>
    public class XRibbonSplitButton : XRibbonDropDownBase
    {
        readonly XRibbonButton _button;

        public XRibbonSplitButton(RibbonSplitButton item) : base(item)
        {
            _button = new XRibbonButton(item);
            Children.Insert(0, _button);
        }

        internal Element ButtonInnerElement => _button.InnerElement;
        internal bool IsStretched => OpensToSide;
        internal Element SplitStretchElement => this;
        internal int MenuMinItemsWidth => 0;
        internal int MenuMinItemsHeight => 0;

        public override string Text { get => _button.Text; set => _button.Text = value; }

        internal override void UpdateContent()
        {
            _button.UpdateContent();
            base.UpdateContent();
            if (ImagePart != null) ImagePart.Visible = false;
        }

        internal override void ApplyStyle(XStyleSet styleSet)
        {
            base.ApplyStyle(styleSet);
            _button.ApplyStyle(styleSet);
        }

        internal override XRibbonDropDownPane CreatePane() => new DropDownPane(this);
        internal override DropDownBase CreateDropDownControl() => new DropDownPopupHost(this);
    }

    /// <summary>The element of a collapsed group: a button with the group's text that opens the group in a popup.</summary>
    public class XRibbonGroupButton : XRibbonDropDownBase
    {
        internal XRibbonGroupButton(RibbonGroup group) : base(group) { }

        internal XRibbonGroup Group => ((RibbonGroup)RibbonItem).XRibbonGroup;

        internal override XRibbonDropDownPane CreatePane() => new GroupPopupPane(this);
        internal override DropDownBase CreateDropDownControl() => new GroupPopupHost(this);

        internal override void PrepareDropDown()
        {
            if (Group.Parent != PaneElement)
            {
                Group.Parent?.Children.Remove(Group);
                PaneElement.Children.Add(Group);
            }
        }
    }

    /// <summary>The element of a group collapsed in the quick access toolbar (the stand-in ribbon has no toolbar).</summary>
    public class XRibbonQatGroupButton : XRibbonGroupButton
    {
        internal XRibbonQatGroupButton(RibbonGroup group) : base(group) { }
    }

    /// <summary>The filter box of a gallery drop-down: picks the group of items shown (all, or one group name).</summary>
    internal class FilterComboBox : DropDownButton
    {
        readonly RibbonGallery _gallery;
        string _filter;

        internal FilterComboBox(RibbonGallery gallery) : base(gallery)
        {
            _gallery = gallery;
            Text = Strings.MiscStrings.FilterAll;
        }

        /// <summary>The filter list opens below the box.</summary>
        internal override bool OpensToSide => false;

        /// <summary>The group name shown (null: all).</summary>
        internal string Filter => _filter;

        internal override XRibbonDropDownPane CreatePane() => new DropDownPane(this);
        internal override DropDownBase CreateDropDownControl() => new DropDownPopupHost(this);

        /// <summary>Lists "All" and each group name of the gallery's items as buttons.</summary>
        internal override void PrepareDropDown()
        {
            var pane = (DropDownPane)PaneElement;
            foreach (Element e in pane.ItemElements.ToArray())
                pane.ItemElements.Remove(e);
            var names = new List<string> { null };
            foreach (RibbonGalleryItem i in _gallery.Items)
                if (!string.IsNullOrEmpty(i.GroupName) && !names.Contains(i.GroupName)) names.Add(i.GroupName);
            foreach (string name in names)
            {
                var b = new RibbonButton(name ?? Strings.MiscStrings.FilterAll);
                b.ItemOwner = _gallery;
                b.Click += (s, e) => { _filter = name; Text = name ?? Strings.MiscStrings.FilterAll; ApplyFilter(); };
                pane.ItemElements.Add(b.XRibbonElement);
            }
        }

        /// <summary>Shows the gallery's items of the filter's group (all with no filter).</summary>
        internal void ApplyFilter()
        {
            if (_filter != null && !_gallery.HasGroup(_filter)) { _filter = null; Text = Strings.MiscStrings.FilterAll; }
            foreach (RibbonGalleryItem i in _gallery.Items)
                i.XRibbonElement.Visible = i.Visible && (_filter == null || i.GroupName == _filter);
        }
    }

    /// <summary>The element of a gallery in a group: a row of its items with row up / row down repeat buttons
    /// and a button that opens all the items (with the filter box, the extra items and the resize grip).</summary>
    public class XRibbonGallery : XRibbonDropDownBase
    {
        readonly RowPanel _row = new RowPanel();
        readonly ColumnPanel _buttons = new ColumnPanel();
        readonly RibbonRepeatButton _up, _down;
        readonly ElementList _items = new ElementList();
        readonly GalleryItemsPanel _content;
        int _firstRow;

        internal XRibbonGallery(RibbonGallery gallery) : base(gallery)
        {
            HitTestable = false;
            _content = new GalleryItemsPanel(gallery);
            _up = new RibbonRepeatButton(this, "Row up");
            _down = new RibbonRepeatButton(this, "Row down");
            _up.Click += (s, e) => ScrollRows(-1);
            _down.Click += (s, e) => ScrollRows(1);
            Children.Clear();
            Children.Add(_row);
            Children.Add(_buttons);
            _buttons.Children.Add(_up);
            _buttons.Children.Add(_down);
            _buttons.Children.Add(HeaderElement);
            HeaderElement.HitTestable = true;
            HeaderElement.Click += (s, e) => OnHeaderClick();
            ArrowVisible = true;
        }

        public new RibbonGallery RibbonItem => (RibbonGallery)base.RibbonItem;

        /// <summary>Items shown in one row of the group.</summary>
        internal const int ItemsPerRow = 3;

        /// <summary>The elements of the gallery's items (held by the row or by the drop-down).</summary>
        internal ElementList ItemElements => _items;

        /// <summary>The panel listing the items in the drop-down.</summary>
        internal GalleryItemsPanel ItemsPanel => _content;

        /// <summary>True when the filter box shows: some item has a group name.</summary>
        internal bool FilterVisible => RibbonItem.HasGroup(null);

        /// <summary>True when the drop-down has a resize grip.</summary>
        internal bool GripVisible => RibbonItem.GripHandleVisible;

        /// <summary>True while the drop-down is open.</summary>
        internal bool IsDroppedDown => DroppedDown;

        /// <summary>The popup of the drop-down.</summary>
        internal MenuPopup DropDownPopup => (MenuPopup)RowList;

        /// <summary>The element of the selected item (null when none is).</summary>
        internal Element SelectedElement
        {
            get
            {
                int i = RibbonItem.SelectedIndex;
                return i >= 0 && i < RibbonItem.Items.Count ? RibbonItem.Items[i].XRibbonElement : null;
            }
        }

        /// <summary>The item that takes the keyboard when the drop-down shows: the selected one, else the first.</summary>
        internal object InitialFocusItem => SelectedElement ?? (_items.Count > 0 ? _items[0] : null);

        internal bool IsStretched => OpensToSide;
        internal Element PreviewElement => _row;

        internal int FirstRow => _firstRow;

        internal override XRibbonDropDownPane CreatePane() => new GalleryDropDownPane(this);
        internal override DropDownBase CreateDropDownControl() => new MenuPopup(this);

        internal void ScrollRows(int delta)
        {
            int rows = Math.Max(1, (VisibleItems().Count + ItemsPerRow - 1) / ItemsPerRow);
            int first = Math.Max(0, Math.Min(rows - 1, _firstRow + delta));
            if (first == _firstRow) return;
            _firstRow = first;
            RefreshRow();
        }

        List<Element> VisibleItems()
        {
            var list = new List<Element>();
            foreach (Element e in _items)
                if (((RibbonItem)((XRibbonElement)e).RibbonItem).Visible) list.Add(e);
            return list;
        }

        /// <summary>Puts the items of the current row into the group's row.</summary>
        internal void RefreshRow()
        {
            if (DroppedDown) return;
            var visible = VisibleItems();
            int rows = Math.Max(1, (visible.Count + ItemsPerRow - 1) / ItemsPerRow);
            _firstRow = Math.Min(_firstRow, rows - 1);
            _row.Children.Clear();
            for (int i = _firstRow * ItemsPerRow; i < visible.Count && i < (_firstRow + 1) * ItemsPerRow; i++)
            {
                visible[i].Visible = true;
                _row.Children.Add(visible[i]);
            }
            _up.Enabled = _firstRow > 0;
            _down.Enabled = _firstRow < rows - 1;
            ApplyItemStyles();
        }

        /// <summary>Shows the row with the selected item.</summary>
        internal void ShowSelected()
        {
            int i = VisibleItems().IndexOf(SelectedElement);
            if (i >= 0) _firstRow = i / ItemsPerRow;
            RefreshRow();
        }

        /// <summary>Styles the items and gives them all the size of the largest, so rows keep their width.</summary>
        internal void ApplyItemStyles()
        {
            var set = XStyleSet;
            var size = Size.Empty;
            foreach (Element e in _items)
            {
                ((XRibbonElement)e).ApplyStyle(set);
                e.Width = e.Height = -1;
                e.Layout();
                size = new Size(Math.Max(size.Width, e.Width), Math.Max(size.Height, e.Height));
            }
            foreach (Element e in _items) e.Size = size;
            if (size.Width > 0) _row.Width = _row.RenderStyle.Inflate(new Size(ItemsPerRow * size.Width, size.Height)).Width;
        }

        internal override void PrepareDropDown()
        {
            var pane = (GalleryDropDownPane)PaneElement;
            if (pane.ScrollPanel.ContentElement != _content)
            {
                pane.ScrollPanel.ScrollBars = ScrollBars.Vertical;
                pane.ScrollPanel.ContentElement = _content;
            }
            _row.Children.Clear();
            _content.Children.Clear();
            foreach (Element e in _items) _content.Children.Add(e);
            pane.FilterBox.ApplyFilter();
            pane.ScrollToSelection = true;
        }

        internal override void OnDropDownClosed() => ShowSelected();

        internal override void UpdateContent()
        {
            base.UpdateContent();
            if (TextPart != null) TextPart.Visible = false;
            if (ImagePart != null) ImagePart.Visible = false;
        }

        internal override void ApplyStyle(XStyleSet styleSet)
        {
            base.ApplyStyle(styleSet);
            Style = styleSet[XRibbonStyles.Gallery];
            _row.Style = styleSet[XRibbonStyles.GalleryRow];
            _up.Style = _down.Style = styleSet[XRibbonStyles.Button];
            _up.Text = "\u25B2";
            _down.Text = "\u25BC";
            RefreshRow();
        }

        /// <summary>Only the header (the "more" button) opens the drop-down.</summary>
        public override void OnClick(EventArgs e) { }

        internal void OnHeaderClick() => base.OnClick(EventArgs.Empty);
    }

    /// <summary>The items of a gallery in its drop-down, in rows that wrap at the drop-down's width; its
    /// height follows its rows.</summary>
    internal class GalleryItemsPanel : FlowPanel, ISupportUiaContainer
    {
        readonly RibbonGallery _gallery;

        internal GalleryItemsPanel(RibbonGallery gallery) { _gallery = gallery; }

        protected override void LayoutChildren(Graphics g)
        {
            AutoHeight = true;
            base.LayoutChildren(g);
        }

        IEnumerable<UiaItem> ISupportUiaContainer.GetInnerItems(UiaItemContainer container) =>
            RibbonAutomationContainer.CreateItemsFromCollection(container, _gallery.Items);
    }

    /// <summary>The element of the application menu: the button left of the tabs that opens the menu's list.</summary>
    public class XRibbonApplicationMenu : XRibbonDropDownBase
    {
        internal XRibbonApplicationMenu(RibbonApplicationMenu menu) : base(menu) { ArrowVisible = false; }

        internal override XRibbonDropDownPane CreatePane() => new ApplicationMenuPane(this);
        internal override DropDownBase CreateDropDownControl() => new GalleryPopup(this);

        internal override void ApplyStyle(XStyleSet styleSet)
        {
            base.ApplyStyle(styleSet);
            Style = styleSet[XRibbonStyles.ApplicationButton];
        }
    }

    /// <summary>The element of a backstage view's button; ViewElement is the view shown over the form.</summary>
    public class DropDownParent : XRibbonDropDownBase
    {
        internal DropDownParent(C1BackstageView view) : base(view)
        {
            ViewElement = new DropDownOwner(view);
        }

        internal DropDownOwner ViewElement { get; }

        internal override XRibbonDropDownPane CreatePane() => new BackstagePane(this);
        internal override DropDownBase CreateDropDownControl() => new RibbonDropDownHost(this);
    }

    // ================================================================ panes
    /// <summary>The root element of a drop-down: the pane its popup shows.</summary>
    public abstract class XRibbonDropDownPane : ColumnPanel
    {
        protected XRibbonDropDownPane(XRibbonDropDownBase owner)
        {
            OwnerDropDown = owner;
        }

        internal XRibbonDropDownBase OwnerDropDown { get; }
        internal IRibbonItem OwnerItem => OwnerDropDown.RibbonItem;

        /// <summary>The control of the ribbon (it scales logical sizes to the screen's DPI).</summary>
        internal IRibbonControl RibbonControl => OwnerItem?.RibbonControl ?? C1Ribbon.DpiSource;

        /// <summary>Applies the look again (after the pane's parts moved).</summary>
        internal void ReapplyStyles()
        {
            ApplyStyles(OwnerDropDown.XStyleSet);
            SetDirty();
        }

        internal virtual ArrayList GetAllItems()
        {
            var list = new ArrayList();
            var items = GetItemList(ItemListType.Items);
            if (items != null) list.AddRange(items);
            return list;
        }

        internal virtual ElementList GetItemList(ItemListType listType) => null;

        internal virtual void ApplyStyles(XStyleSet styleSet)
        {
            Style = styleSet[XDropDownStyles.Panel];
            var items = GetItemList(ItemListType.Items);
            if (items != null)
                foreach (Element e in items) (e as XRibbonElement)?.ApplyStyle(styleSet);
        }
    }

    /// <summary>The pane of a menu: an optional header above its items, which scroll between two buttons
    /// when they don't all fit.</summary>
    public class DropDownPane : XRibbonDropDownPane
    {
        internal DropDownPane(XRibbonDropDownBase owner) : base(owner)
        {
            Header = new TextElement { Visible = false };
            Selector = new MenuSelector();
            InnerSelector = new ColumnPanel();
            Selector.ContentElement = InnerSelector;
            Grip = new MenuGrip(this);
            Children.Add(Header);
            Children.Add(Selector);
            Children.Add(Grip);
        }

        internal TextElement Header { get; }

        /// <summary>The bottom row that resizes the drop-down (shown when the menu's GripHandleVisible is set).</summary>
        internal MenuGrip Grip { get; }
        internal MenuSelector Selector { get; }

        /// <summary>The column of the item elements.</summary>
        internal ColumnPanel InnerSelector { get; }

        /// <summary>The viewport the items scroll in.</summary>
        internal ScrollablePanel SizeContent => Selector.ScrollablePanel;

        internal ElementList ItemElements => InnerSelector.Children;

        internal int OwnerViewHeight { get; set; }
        internal int ViewHeight { get; set; }
        internal bool IsCorrectChanged { get; set; }
        internal long LastTimeSelect { get; set; }

        internal override ElementList GetItemList(ItemListType listType) => listType == ItemListType.Items ? ItemElements : null;

        internal override void ApplyStyles(XStyleSet styleSet)
        {
            base.ApplyStyles(styleSet);
            Style = styleSet[XDropDownStyles.MenuPane];
            Header.Style = styleSet[XDropDownStyles.Header];
            Header.Visible = !string.IsNullOrEmpty(Header.Text);
            InnerSelector.Style = styleSet[XDropDownStyles.Items];
            Selector.ButtonSize = Selector.ScaleToDeviceDPI(12);
            Grip.Visible = OwnerDropDown is XRibbonMenu m && m.RibbonItem.GripHandleVisible;
            Grip.Style = styleSet[XGalleryStyles.GripPanel];
            Grip.Height = Grip.ScaleToDeviceDPI(12);
            Grip.Image = styleSet.LegacyStyle.GlyphSet.GetColored(StyleGlyph.GalleryGripHandle, styleSet.LegacyStyle.ColorSet[StyleColor.GalleryResizeGripper], RightToLeft);
        }
    }

    /// <summary>The grip of a menu's drop-down: dragging it makes the list of items (and the popup) taller or shorter.</summary>
    internal class MenuGrip : Element
    {
        readonly DropDownPane _pane;
        int _startY, _startHeight, _startSelector;
        bool _dragging;

        internal MenuGrip(DropDownPane pane)
        {
            _pane = pane;
            HitTestable = true;
            Visible = false;
        }

        public override void RenderContent(Graphics g, Rectangle r)
        {
            var image = Image;
            if (image != null) g.DrawImage(image, RightToLeft ? r.Left : r.Right - image.Width, r.Top + (r.Height - image.Height) / 2);
        }

        public override Image Image { get; set; }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var popup = _pane.OwnerDropDown.DropDownControl;
            if (e.Button != MouseButtons.Left || popup == null) return;
            _startY = Control.MousePosition.Y;
            _startHeight = popup.Height;
            _startSelector = _pane.Selector.Height;
            popup.IsResizing = _dragging = true;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var popup = _pane.OwnerDropDown.DropDownControl;
            if (!_dragging || popup == null) return;
            int selector = Math.Max(_pane.Selector.ButtonSize * 2 + ScaleToDeviceDPI(20), _startSelector + Control.MousePosition.Y - _startY);
            _pane.Selector.Height = selector;
            popup.Height = _startHeight + selector - _startSelector;
            popup.RefreshView();
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var popup = _pane.OwnerDropDown.DropDownControl;
            if (!_dragging || popup == null) return;
            _dragging = popup.IsResizing = false;
            popup.EndResize();
        }

        public override void OnMouseLostCapture(MouseEventArgs e) => OnMouseUp(new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
    }

    /// <summary>The scrolling part of a menu pane: a scroll button shows at an end only while the items
    /// can scroll that way.</summary>
    internal class MenuSelector : ScrollableStackPanel
    {
        // the wheel scrolls the items' panel itself: the buttons follow at the next layout
        internal MenuSelector() => ScrollablePanel.ScrollPositionChanged += (s, e) => SetDirty();

        protected override void LayoutChildren(Graphics g)
        {
            Element content = ContentElement;
            if (content != null && content.IsDirty) content.Layout(g);
            Size need = content?.Size ?? Size.Empty;
            SizeToContent(g, false, need);
            Rectangle cb = ContentBounds;
            int b = ButtonSize, offset = ScrollablePanel.GetScrollOrigin().Y;
            // the list's padding alone scrolls no button into view: the items' ends count
            Rectangle items = content?.ContentBounds ?? Rectangle.Empty;
            bool prev = need.Height > cb.Height && offset > items.Top;
            bool next = need.Height > cb.Height && offset + cb.Height - (prev ? b : 0) < items.Bottom;
            ButtonPrevious.Visible = prev;
            ButtonNext.Visible = next;
            if (prev) ButtonPrevious.SetBounds(g, new Rectangle(cb.X, cb.Y, cb.Width, b));
            if (next) ButtonNext.SetBounds(g, new Rectangle(cb.X, cb.Bottom - b, cb.Width, b));
            ScrollablePanel.SetBounds(g, new Rectangle(cb.X, cb.Y + (prev ? b : 0), cb.Width, Math.Max(0, cb.Height - (prev ? b : 0) - (next ? b : 0))));
        }

        /// <summary>Brings the selected element into view and updates the scroll buttons.</summary>
        internal void UpdateSelection(XRibbonElement element)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                ScrollablePanel.ScrollIntoView(element);
                SetDirty();
                Layout();
            }
            Invalidate();
        }
    }

    /// <summary>The pane of the application menu: its list entries (and buttons) in a column.</summary>
    internal class ApplicationMenuPane : XRibbonDropDownPane
    {
        internal ApplicationMenuPane(XRibbonDropDownBase owner) : base(owner)
        {
            Header = new TextElement { Visible = false };
            List = new ColumnPanel();
            Children.Add(Header);
            Children.Add(List);
        }

        internal TextElement Header { get; }
        internal ColumnPanel List { get; }

        internal override ElementList GetItemList(ItemListType listType) => listType == ItemListType.Items ? List.Children : null;

        internal override void ApplyStyles(XStyleSet styleSet)
        {
            base.ApplyStyles(styleSet);
            Style = styleSet[XDropDownStyles.MenuPane];
            Header.Style = styleSet[XDropDownStyles.Header];
            Header.Visible = !string.IsNullOrEmpty(Header.Text);
            List.Style = styleSet[XDropDownStyles.Items];
        }
    }

    /// <summary>The pane of a backstage view: the view's element.</summary>
    internal class BackstagePane : XRibbonDropDownPane
    {
        internal BackstagePane(DropDownParent owner) : base(owner)
        {
            Children.Add(owner.ViewElement);
        }
    }
}
