// Stand-in for the ribbon control and its tabs and groups (C1.Win.Ribbon.C1Ribbon, RibbonTab,
// RibbonGroup, C1StatusBar, C1BackstageView): a view docked at the top of its form with the application
// menu button and the tab headers in a row, the selected tab's groups below (a group that does not fit
// collapses to a button opening it in a popup), key tips on Alt or F10, the buttons of a maximized MDI
// child form at the right of the tab row, and its UI Automation root when a client asks for it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Accessibility;
using C1.Win.Accessibility.Items;

namespace C1.Win.Ribbon
{
    /// <summary>The ribbon: tabs of groups of items, with the application menu.</summary>
    public class C1Ribbon : XView, IRibbonItem, IRibbonControl, ISupportDpi, ISupportUiaContainer
    {
        internal static readonly XStyleSet DefaultStyleSet = new XStyleSet();

        readonly ColumnPanel _root = new ColumnPanel();
        readonly DockPanel _tabRow = new DockPanel();
        readonly RowPanel _pages = new RowPanel();
        readonly MouseForwardPanel _filler;
        readonly WindowButtonsElement _windowButtons;
        RibbonTab _selected;
        Form _form;
        bool _keyTips;

        public C1Ribbon()
        {
            Dock = DockStyle.Top;
            XStyleSet = new XStyleSet();
            Tabs = new RibbonTabCollection(this);
            ApplicationMenu = new RibbonApplicationMenu { ItemOwner = this };
            _windowButtons = new WindowButtonsElement(this) { Visible = false };
            _filler = new MouseForwardPanel(_windowButtons);
            _root.Children.Add(_tabRow);
            _root.Children.Add(_pages);
            Element = _root;
            _qat = new RibbonStateInfo();
            ApplyStyles();
        }

        // ------------------------------------------------------------ model
        public RibbonTabCollection Tabs { get; }

        public RibbonApplicationMenu ApplicationMenu { get; }

        /// <summary>The quick access toolbar's items.</summary>
        public RibbonQat Qat { get; } = new RibbonQat();

        [Browsable(false)]
        public RibbonTab SelectedTab
        {
            get => _selected;
            set
            {
                if (_selected == value || value != null && value.Ribbon != this) return;
                _selected = value;
                foreach (var t in Tabs) t.Header.ApplyStyle(XStyleSet);
                RebuildPages();
            }
        }

        public XStyleSet XStyleSet { get; }

        /// <summary>True while the groups keep their full size when the ribbon is narrow (none collapses).</summary>
        [DefaultValue(false)]
        public bool RestrictedGroupSizing { get; set; }

        /// <summary>Raised when an item of the ribbon reports an event (a click).</summary>
        public event RibbonEventHandler RibbonEvent;

        internal void OnRibbonEvent(RibbonEventArgs e) => RibbonEvent?.Invoke(this, e);

        RibbonItemTypeCode IRibbonItem.TypeCode => RibbonItemTypeCode.Ribbon;
        IRibbonControl IRibbonItem.RibbonControl => this;

        /// <summary>The state of the quick access toolbar (the stand-in ribbon shows none).</summary>
        internal RibbonStateInfo _qat;

        /// <summary>The handler of the window buttons' commands (set while the form is an MDI container).</summary>
        internal WindowCommandHandler _drum;

        /// <summary>The root of the ribbon's automation items (made when a UI Automation client asks).</summary>
        internal UiaItemContainer OwnedUiaItem { get; private set; }

        /// <summary>Something that scales logical sizes to the screen, for elements outside a ribbon.</summary>
        internal static IRibbonControl DpiSource { get; } = new ScreenDpi();

        // ------------------------------------------------------------ layout
        internal void ApplyStyles()
        {
            var set = XStyleSet;
            var consts = set.LegacyStyle.ConstSet;
            _root.Style = set[XRibbonStyles.Ribbon];
            _tabRow.Style = set[XRibbonStyles.TabArea];
            _pages.Style = set[XRibbonStyles.TabPagesArea];
            _tabRow.Height = LogicalToDeviceUnits(consts[StyleConst.TabAreaHeight]);
            _pages.Height = LogicalToDeviceUnits(consts[StyleConst.ContentAreaHeight]);
            Height = _tabRow.Height + _pages.Height + LogicalToDeviceUnits(2);
            _windowButtons.ApplyStyle(set);
            ApplicationMenu.XRibbonElement.ApplyStyle(set);
            RebuildTabRow();
            RebuildPages();
        }

        internal void RebuildTabRow()
        {
            _tabRow.Children.Clear();
            _tabRow.AddChild(ApplicationMenu.XRibbonElement, DockStyle.Left);
            foreach (var tab in Tabs)
            {
                tab.Header.ApplyStyle(XStyleSet);
                _tabRow.AddChild(tab.Header, DockStyle.Left);
            }
            _tabRow.AddChild(_windowButtons, DockStyle.Right);
            _tabRow.AddChild(_filler, DockStyle.Fill);
        }

        /// <summary>Shows the selected tab's groups; groups that don't fit the width collapse from the right.</summary>
        internal void RebuildPages()
        {
            _pages.Children.Clear();
            if (_selected == null) return;
            foreach (var group in _selected.Groups)
            {
                group.CollapsedElement.CloseDropDown();
                group.XRibbonGroup.UpdateSizing(GroupSizing.Default);
                group.XRibbonGroup.ApplyGroupStyles(XStyleSet);
                _pages.Children.Add(group.XRibbonGroup);
            }
            if (RestrictedGroupSizing || !IsHandleCreated || Width <= 0) return;
            using (var g = CreateGraphics())
            {
                _pages.Width = -1;
                _pages.Layout(g);
                for (int i = _selected.Groups.Count - 1; i >= 0 && _pages.Width > Width; i--)
                {
                    var group = _selected.Groups[i];
                    int at = _pages.Children.IndexOf(group.XRibbonGroup);
                    _pages.Children.Remove(group.XRibbonGroup);
                    group.CollapsedElement.Text = group.Text;
                    group.CollapsedElement.ApplyStyle(XStyleSet);
                    _pages.Children.Insert(at, group.CollapsedElement);
                    _pages.Layout(g);
                }
            }
            _pages.Height = LogicalToDeviceUnits(XStyleSet.LegacyStyle.ConstSet[StyleConst.ContentAreaHeight]);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (_selected != null && IsHandleCreated) RebuildPages();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RebuildPages();
            if (_keyFilter == null) Application.AddMessageFilter(_keyFilter = new KeyTipFilter(this));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _keyFilter != null) Application.RemoveMessageFilter(_keyFilter);
            base.Dispose(disposing);
        }

        KeyTipFilter _keyFilter;

        /// <summary>Alt or F10 released anywhere in the ribbon's window shows (or hides) the key tips and gives the ribbon the keyboard.</summary>
        sealed class KeyTipFilter : IMessageFilter
        {
            readonly C1Ribbon _ribbon;

            internal KeyTipFilter(C1Ribbon ribbon) { _ribbon = ribbon; }

            public bool PreFilterMessage(ref Message m)
            {
                const int WM_KEYUP = 0x101, WM_SYSKEYUP = 0x105, VK_MENU = 0x12, VK_F10 = 0x79;
                if (m.Msg != WM_KEYUP && m.Msg != WM_SYSKEYUP) return false;
                int key = (int)m.WParam.ToInt64() & 0xFFFF;
                if (key != VK_MENU && key != VK_F10) return false;
                var target = Control.FromHandle(m.HWnd);
                if (target == null || target is DropDownBase || target.FindForm() is DropDownBase || !_ribbon.Visible
                    || target.TopLevelControl != _ribbon.TopLevelControl) return false;
                if (_ribbon.KeyTipsShown) _ribbon.HideKeyTips();
                else
                {
                    _ribbon.ShowKeyTips();
                    _ribbon.Focus();
                }
                return true;
            }
        }

        // ------------------------------------------------------------ key tips
        /// <summary>True while the items show their key tips.</summary>
        [Browsable(false)]
        public bool KeyTipsShown => _keyTips;

        internal void ShowKeyTips()
        {
            _keyTips = true;
            Invalidate();
        }

        internal void HideKeyTips()
        {
            if (!_keyTips) return;
            _keyTips = false;
            Invalidate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape && _keyTips)
            {
                HideKeyTips();
                e.Handled = true;
            }
        }

        /// <summary>While key tips show, a typed key tip clicks its item (a drop-down opens and shows its items' key tips;
        /// a tab is selected and the key tips of its items stay shown).</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!_keyTips || e.KeyChar <= ' ') return;
            var target = FindKeyTip(_root, e.KeyChar.ToString());
            if (target == null) return;
            e.Handled = true;
            target.PerformClick();
            if (!(target is XRibbonDropDownBase d && d.DroppedDown) && !(target is RibbonTab.TabElement)) HideKeyTips();
        }

        internal static XRibbonElement FindKeyTip(Element root, string key)
        {
            foreach (Element c in root.Children)
            {
                if (c == null || !c.Visible) continue;
                if (c is XRibbonElement x && string.Equals(x.KeyTip, key, StringComparison.OrdinalIgnoreCase) && x.IsEnabled) return x;
                if (c.HasChildren && FindKeyTip(c, key) is XRibbonElement found) return found;
            }
            return null;
        }

        internal void ShowContextMenu(XRibbonElement element) => ContextMenuStrip?.Show(MousePosition);

        // ------------------------------------------------------------ window buttons
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            var form = FindForm();
            if (form == _form) return;
            _form = form;
            _drum = null;
            var client = form?.Controls.OfType<MdiClient>().FirstOrDefault();
            if (client != null)
            {
                client.ControlAdded += (s, a) =>
                {
                    a.Control.SizeChanged += (s2, a2) => UpdateWindowButtons();
                    a.Control.VisibleChanged += (s2, a2) => UpdateWindowButtons();
                    UpdateWindowButtons();
                };
                client.ControlRemoved += (s, a) => UpdateWindowButtons();
            }
            UpdateWindowButtons();
        }

        /// <summary>The MDI child the window buttons act on: the active one, else a maximized one.</summary>
        internal static Form ActiveChild(Form form) =>
            form?.ActiveMdiChild ?? form?.MdiChildren.FirstOrDefault(c => c.Visible && c.WindowState == FormWindowState.Maximized);

        /// <summary>Shows the buttons of the form's active MDI child while it is maximized.</summary>
        internal void UpdateWindowButtons()
        {
            if (_form != null && _form.IsMdiContainer && _drum == null) _drum = new WindowCommandHandler(_form);
            var child = ActiveChild(_form);
            bool show = child != null && child.WindowState == FormWindowState.Maximized;
            if (show) _windowButtons.AddWindowButtons(child);
            else _windowButtons.ClearChildren();
            _windowButtons.Visible = show;
            _windowButtons.ApplyStyle(XStyleSet);
        }

        // ------------------------------------------------------------ UI Automation
        protected override void WndProc(ref Message m)
        {
            const int WM_GETOBJECT = 0x3D, UiaRootObjectId = -25;
            if (m.Msg == WM_GETOBJECT && m.LParam.ToInt64() == UiaRootObjectId)
            {
                if (OwnedUiaItem == null) OwnedUiaItem = new RibbonAutomationContainer(this);
                m.Result = AutomationInteropProvider.ReturnRawElementProvider(Handle, m.WParam, m.LParam, OwnedUiaItem);
                return;
            }
            base.WndProc(ref m);
        }

        IEnumerable<UiaItem> ISupportUiaContainer.GetInnerItems(UiaItemContainer container)
        {
            var items = new List<UiaItem> { new UiaButton(container, ApplicationMenu.XRibbonElement, ApplicationMenu) };
            if (_selected != null)
                foreach (var group in _selected.Groups)
                    items.Add(new UiaGroup(container, group.XRibbonGroup, group, group.Text));
            return items;
        }

        sealed class ScreenDpi : IRibbonControl, ISupportDpi
        {
            public XStyleSet XStyleSet => DefaultStyleSet;
            static int Dpi
            {
                get
                {
                    using (var g = Graphics.FromHwnd(IntPtr.Zero)) return (int)Math.Round(g.DpiX);
                }
            }
            public int LogicalToDeviceUnits(int value) => (int)Math.Round(value * Dpi / 96.0);
            public Size LogicalToDeviceUnits(Size value) => new Size(LogicalToDeviceUnits(value.Width), LogicalToDeviceUnits(value.Height));
        }
    }

    /// <summary>The tabs of a ribbon.</summary>
    public class RibbonTabCollection : Collection<RibbonTab>
    {
        readonly C1Ribbon _ribbon;

        internal RibbonTabCollection(C1Ribbon ribbon) { _ribbon = ribbon; }

        protected override void InsertItem(int index, RibbonTab item)
        {
            base.InsertItem(index, item);
            item.Ribbon = _ribbon;
            _ribbon.RebuildTabRow();
            if (_ribbon.SelectedTab == null) _ribbon.SelectedTab = item;
        }

        protected override void RemoveItem(int index)
        {
            var tab = this[index];
            base.RemoveItem(index);
            tab.Ribbon = null;
            _ribbon.RebuildTabRow();
            if (_ribbon.SelectedTab == tab) _ribbon.SelectedTab = Count > 0 ? this[0] : null;
        }
    }

    /// <summary>A tab: a header in the tab row and the groups shown while it is selected.</summary>
    public class RibbonTab : Component, IRibbonItem
    {
        public RibbonTab() : this(string.Empty) { }

        public RibbonTab(string text)
        {
            Header = new TabElement(this);
            Groups = new RibbonGroupCollection(this);
            Text = text;
        }

        [DefaultValue("")]
        public string Text
        {
            get => Header.Text ?? string.Empty;
            set => Header.Text = value;
        }

        [DefaultValue("")]
        public string KeyTip
        {
            get => Header.KeyTip;
            set => Header.KeyTip = value;
        }

        public RibbonGroupCollection Groups { get; }

        [Browsable(false)]
        public C1Ribbon Ribbon { get; internal set; }

        public bool Selected => Ribbon != null && Ribbon.SelectedTab == this;

        internal TabElement Header { get; }

        RibbonItemTypeCode IRibbonItem.TypeCode => RibbonItemTypeCode.Tab;
        public IRibbonControl RibbonControl => Ribbon;

        /// <summary>The header of a tab: a click selects the tab.</summary>
        internal sealed class TabElement : XRibbonElement
        {
            internal TabElement(RibbonTab tab) : base(tab)
            {
                HitTestable = true;
                TextPart = new MnemonicText(this);
                Children.Add(TextPart);
            }

            internal override void ApplyStyle(XStyleSet styleSet) =>
                Style = ((RibbonTab)RibbonItem).Selected ? styleSet[XRibbonStyles.TabSelected] : styleSet[XRibbonStyles.Tab];

            public override void OnClick(EventArgs e)
            {
                base.OnClick(e);
                var tab = (RibbonTab)RibbonItem;
                if (tab.Ribbon == null) return;
                tab.Ribbon.SelectedTab = tab;
            }
        }
    }

    /// <summary>The groups of a tab.</summary>
    public class RibbonGroupCollection : Collection<RibbonGroup>
    {
        readonly RibbonTab _tab;

        internal RibbonGroupCollection(RibbonTab tab) { _tab = tab; }

        protected override void InsertItem(int index, RibbonGroup item)
        {
            base.InsertItem(index, item);
            item.Tab = _tab;
            if (_tab.Selected) _tab.Ribbon.RebuildPages();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Tab = null;
            base.RemoveItem(index);
            if (_tab.Selected) _tab.Ribbon.RebuildPages();
        }
    }

    /// <summary>A group of items with a caption (and an optional dialog launcher button).</summary>
    public class RibbonGroup : Component, IRibbonItem, ISupportUiaContainer
    {
        bool _launcher;

        public RibbonGroup() : this(string.Empty) { }

        public RibbonGroup(string text)
        {
            XRibbonGroup = new XRibbonGroup(this);
            CollapsedElement = new XRibbonGroupButton(this);
            Items = new RibbonItemCollection(this, ItemListType.Items);
            Items.Changed += (s, e) => { if (Tab != null && Tab.Selected) Tab.Ribbon.RebuildPages(); };
            Text = text;
        }

        [DefaultValue("")]
        public string Text
        {
            get => XRibbonGroup.Text ?? string.Empty;
            set => XRibbonGroup.Text = value;
        }

        public RibbonItemCollection Items { get; }

        [DefaultValue(false)]
        public bool HasLauncherButton
        {
            get => _launcher;
            set { _launcher = value; XRibbonGroup.LauncherButtonElement.Visible = value; }
        }

        public event EventHandler DialogLauncherClick;

        internal void OnDialogLauncherClick(EventArgs e) => DialogLauncherClick?.Invoke(this, e);

        [Browsable(false)]
        public RibbonTab Tab { get; internal set; }

        internal XRibbonGroup XRibbonGroup { get; }

        /// <summary>The button shown in place of the group while it is collapsed.</summary>
        internal XRibbonGroupButton CollapsedElement { get; }

        RibbonItemTypeCode IRibbonItem.TypeCode => RibbonItemTypeCode.Group;
        public IRibbonControl RibbonControl => Tab?.Ribbon;

        internal ElementList GetElements(ItemListType listType) => listType == ItemListType.Items ? XRibbonGroup.ItemsPanel.Children : null;

        internal bool IsValidItem(IRibbonItem item) =>
            item.TypeCode != RibbonItemTypeCode.GalleryItem && item.TypeCode != RibbonItemTypeCode.ListItem;

        IEnumerable<UiaItem> ISupportUiaContainer.GetInnerItems(UiaItemContainer container) =>
            RibbonAutomationContainer.CreateItemsFromCollection(container, Items);
    }

    /// <summary>Carries out the window buttons' commands on the form's active MDI child.</summary>
    internal class WindowCommandHandler
    {
        readonly Form _form;

        internal WindowCommandHandler(Form form) { _form = form; }

        internal void FormMinimize() => Set(FormWindowState.Minimized);
        internal void FormRestore() => Set(FormWindowState.Normal);
        internal void FormClose() => C1Ribbon.ActiveChild(_form)?.Close();

        void Set(FormWindowState state)
        {
            var child = C1Ribbon.ActiveChild(_form);
            if (child != null) child.WindowState = state;
        }
    }

    /// <summary>Where the quick access toolbar is (below the ribbon or not).</summary>
    internal class RibbonStateInfo
    {
        internal bool IsBelow { get; set; }
    }

    /// <summary>A status bar of ribbon items (named by the automation code only).</summary>
    public class C1StatusBar : Control, IRibbonControl
    {
        public XStyleSet XStyleSet => C1Ribbon.DefaultStyleSet;
        internal UiaItemContainer OwnedUiaItem { get; set; }
    }

    /// <summary>A backstage view: a page shown over the whole form, with its tabs and commands.</summary>
    public class C1BackstageView : RibbonItem
    {
        public C1BackstageView()
        {
            LeftBottomPaneItems = new RibbonItemCollection(this, ItemListType.ExtraItems);
        }

        internal override void CreateXRibbonElement() => XRibbonElement = new DropDownParent(this);
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.BackstageView;

        /// <summary>The commands below the tabs.</summary>
        public RibbonItemCollection LeftBottomPaneItems { get; }

        internal override ElementList GetElements(ItemListType listType) => listType == ItemListType.ExtraItems ? ((DropDownParent)XRibbonElement).ViewElement.CommandsPanel.Children : null;

        internal override bool IsValidItem(IRibbonItem item, ItemListType listType) => listType == ItemListType.ExtraItems;

        /// <summary>Raised before the view closes; a handler can cancel it.</summary>
        public event CancelEventHandler Closing;

        internal void OnClosing(CancelEventArgs e) => Closing?.Invoke(this, e);
    }

    /// <summary>A tab of a backstage view.</summary>
    public class BackstageViewTab : RibbonItem
    {
        internal override void CreateXRibbonElement() => XRibbonElement = new BackstageTabElement(this);
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.BackstageTab;

        internal BackstageTabElement TabElement => (BackstageTabElement)XRibbonElement;
    }

    /// <summary>The element of a backstage tab (and of the view's back button).</summary>
    public class BackstageTabElement : XRibbonElement, RibbonDropDownItem
    {
        bool _selected;

        internal BackstageTabElement(IRibbonItem item) : base(item)
        {
            HitTestable = true;
            TextPart = new MnemonicText(this);
            Children.Add(TextPart);
        }

        public event EventHandler ItemSelected;

        /// <summary>Selected (shown pressed).</summary>
        public bool IsSelected
        {
            get => _selected;
            set { _selected = value; IsPressed = value; if (value) ItemSelected?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>True for a tab (it has a page); false for the back button.</summary>
        public bool HasPage => RibbonItem is BackstageViewTab;

        /// <summary>True while the tab's page has the keyboard.</summary>
        public bool PageHasFocus => false;

        /// <summary>Shows the tab's page (the back button closes the view).</summary>
        public void ShowPage()
        {
            if (!HasPage) (HostView?.FindForm() as DropDownBase)?.ClosePopup(false);
        }

        public override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            IsSelected = true;
            ShowPage();
        }
    }

    /// <summary>The element of a backstage view: the back button, the tabs, the commands and the page.</summary>
    internal class DropDownOwner : RowPanel
    {
        readonly ColumnPanel _left = new ColumnPanel();

        internal DropDownOwner(C1BackstageView view)
        {
            BackstageView = view;
            BackButton = new BackstageTabElement(view) { Text = "\u2190" };
            TabsPanel = new AccessibleGroupPanel("Tabs", true);
            CommandsPanel = new AccessibleGroupPanel("Commands");
            NonClient = new NonClientForwarder();
            _left.Children.Add((Element)BackButton);
            _left.Children.Add(TabsPanel);
            _left.Children.Add(CommandsPanel);
            Children.Add(_left);
        }

        internal C1BackstageView BackstageView { get; }
        internal object BackButton { get; }
        internal AccessibleGroupPanel TabsPanel { get; }
        internal AccessibleGroupPanel CommandsPanel { get; }
        internal NonClientForwarder NonClient { get; }

        /// <summary>Brings an entry into view.</summary>
        internal void ScrollIntoView(Element e) => e?.GetParent<ScrollablePanel>()?.ScrollIntoView(e);

        /// <summary>Shows a tab's page.</summary>
        internal void ShowTabPage(BackstageTabElement tab) => tab.Invalidate();

        /// <summary>True where the view is see-through (no element under the point).</summary>
        internal bool IsSeeThrough(Element e) => e == null;

        /// <summary>Non-client mouse messages of the view: the stand-in ribbon draws no window frame, so none is taken.</summary>
        internal sealed class NonClientForwarder
        {
            internal bool ButtonDown(ref Message m) => false;
            internal bool ButtonUp(ref Message m) => false;
            internal bool MouseMove(ref Message m) => false;
            internal bool HitTest(ref Message m) => false;
        }
    }
}
