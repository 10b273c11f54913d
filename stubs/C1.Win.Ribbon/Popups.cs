// Stand-in for the ribbon's popup windows (C1.Win.Ribbon.DropDownBase, AccessibleViewBase, GalleryPopup,
// MenuPopup): a borderless window that shows a drop-down's pane in a view below (or beside) its owner
// element, takes the keyboard while open, closes when another window takes the keyboard (or, as its flags
// ask, on a mouse press or wheel outside the open popups), and keeps the chain of popups opened from one
// another. GalleryPopup shows the application menu's list, MenuPopup a gallery's drop-down.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Accessibility;
using C1.Win.Ribbon.Localization;
using PopupEventArgs = C1.Win.SuperTooltip.PopupEventArgs;

namespace C1.Win.Ribbon
{
    /// <summary>The popup window of a drop-down.</summary>
    public class DropDownBase : Form, ISupportUia
    {
        static readonly List<DropDownBase> s_open = new List<DropDownBase>();
        static readonly OutsideMouse s_outside = new OutsideMouse();
        readonly XRibbonDropDownBase _owner;
        readonly XView _view;
        Rectangle _exclude;
        bool _showing;

        internal DropDownBase(XRibbonDropDownBase owner)
        {
            _owner = owner;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ControlBox = MinimizeBox = MaximizeBox = false;
            KeyPreview = true;
            BackColor = Color.White;
            _view = CreateView();
            _view.Dock = DockStyle.Fill;
            _view.TabStop = false;
            Controls.Add(_view);
            _view.Element = owner.PaneElement;
            AccessibleRole = AccessibilityKind;
        }

        /// <summary>The element the drop-down belongs to.</summary>
        public new XRibbonDropDownBase Owner => _owner;

        /// <summary>The view showing the pane.</summary>
        internal XView HostControl => _view;

        internal bool ShowDropShadow { get; set; }
        internal bool EnableSelection { get; set; }
        /// <summary>The popup takes the keyboard when it opens.</summary>
        internal bool HandleKeyboard { get; set; }
        internal bool HideOnMouseDown { get; set; }
        internal bool HideOnMouseWheel { get; set; }
        /// <summary>True while the host changes hot states itself (not the mouse).</summary>
        internal bool IsMouseOperating { get; set; }
        /// <summary>Opens above its owner, as a balloon.</summary>
        internal bool ShowBalloon { get; set; }
        /// <summary>True while the drop-down is resized by its grip (it stays open and keeps its shape).</summary>
        internal bool IsResizing { get; set; }
        // flags the backstage host sets for itself
        internal bool lv_, lt_, mf_, md_, lu_, ah;

        internal DateTime ClosedAt { get; private set; }
        internal bool IsOpen => s_open.Contains(this);

        /// <summary>The popup this one was opened from (null for one opened from the ribbon).</summary>
        internal DropDownBase ParentPopup => _owner.ParentMenuBase;

        /// <summary>True while a popup opened from this one is open over it.</summary>
        internal bool IsOverlapped => s_open.Any(p => p.ParentPopup == this);

        /// <summary>The control that takes the keyboard back when the popup closes: the parent popup, or the ribbon.</summary>
        internal Control FocusControl() => (Control)ParentPopup ?? _owner.HostView;

        internal new int LogicalToDeviceUnits(int value) => (int)Math.Round(value * DeviceDpi / 96.0);

        internal new int DeviceDpi => (_owner.HostView ?? _view).DeviceDpi;

        internal virtual XView CreateView() => new AccessibleViewBase();

        protected virtual Image DropDownImage => null;

        internal virtual AccessibleRole AccessibilityKind => AccessibleRole.MenuPopup;

        /// <summary>Places a tooltip of the popup's view (the stand-in's views show plain tooltips where the mouse is).</summary>
        protected virtual void PositionPopup(PopupEventArgs e) { }

        /// <summary>True when the popup closes as soon as another window takes the keyboard.</summary>
        protected virtual bool AllowsAutoHide => true;

        protected virtual void AttachElementHandlers() { }
        protected virtual void DetachElementHandlers() { }
        protected virtual void SelectDefaultItem() { }
        protected virtual void ReleaseItems() { }
        protected virtual void HandleBackstageClosing(CancelEventArgs e) { }

        /// <summary>The elements the popup lists.</summary>
        internal ElementList GetItemList(ItemListType type) => _owner.PaneElement.GetItemList(type);

        /// <summary>Sizes the popup to its pane and places it below the owner (above when there is no room), on the screen.</summary>
        protected virtual bool CalculatePopupBounds(ref int left, ref int top, ref int width, ref int height, Rectangle exclude)
        {
            var pane = _owner.PaneElement;
            pane.Width = pane.Height = -1;
            using (Graphics g = _view.CreateGraphics())
            {
                pane.Layout(g);
                if (pane.Width < LogicalToDeviceUnits(MinimumWidth))
                {
                    pane.Width = LogicalToDeviceUnits(MinimumWidth);
                    pane.Layout(g);
                }
            }
            int shadow = ShowDropShadow ? LogicalToDeviceUnits(4) : 0;
            width = pane.Width + shadow;
            height = pane.Height + shadow;
            Rectangle screen = Screen.FromRectangle(exclude).WorkingArea;
            left = _owner.IsRightToLeft ? exclude.Right - width : exclude.X;
            top = exclude.Bottom;
            if (top + height > screen.Bottom && exclude.Top - height >= screen.Top) top = exclude.Top - height;
            left = Math.Max(screen.Left, Math.Min(left, screen.Right - width));
            return true;
        }

        /// <summary>The narrowest the popup opens (logical pixels).</summary>
        internal virtual int MinimumWidth => 0;

        /// <summary>Opens the popup for the owner's bounds on the screen.</summary>
        internal void ShowPopup(Rectangle exclude)
        {
            _exclude = exclude;
            _owner.PaneElement.ApplyStyles(_owner.XStyleSet);
            int left = 0, top = 0, width = 0, height = 0;
            if (!CalculatePopupBounds(ref left, ref top, ref width, ref height, exclude)) return;
            if (_owner.PaneElement is DropDownPane pane && pane.Grip.Visible)
            {
                height += pane.Grip.Height;
                Rectangle screen = Screen.FromRectangle(exclude).WorkingArea;
                if (top + height > screen.Bottom) top = Math.Max(screen.Top, screen.Bottom - height);
            }
            int shadow = ShowDropShadow ? LogicalToDeviceUnits(4) : 0;
            Padding = new Padding(1, 1, 1 + shadow, 1 + shadow);
            width += 2;
            height += 2;
            _showing = true;
            SetBounds(left, top, width, height);
            if (s_open.Count == 0) Application.AddMessageFilter(s_outside);
            s_open.Add(this);
            AttachElementHandlers();
            SelectDefaultItem();
            Form owner = ParentPopup ?? _owner.HostView?.FindForm();
            if (owner != null && owner.TopLevel && base.Owner != owner) base.Owner = owner;
            Show();
            BringToFront();
            if (HandleKeyboard) Activate();
            _showing = false;
            (_view as AccessibleViewBase)?.OnPopupShown();
        }

        /// <summary>Recomputes the popup's bounds for the same owner bounds.</summary>
        internal void UpdateBounds()
        {
            int left = Left, top = Top, width = Width, height = Height;
            if (CalculatePopupBounds(ref left, ref top, ref width, ref height, _exclude)) SetBounds(left, top, width, height);
        }

        /// <summary>Lays the view out again and repaints it.</summary>
        internal void RefreshView()
        {
            _view.Element?.SetDirty();
            _view.Invalidate();
        }

        /// <summary>Ends a resize by the grip: the view is laid out at its new size.</summary>
        internal void EndResize() => RefreshView();

        internal void RecycleChildrenBitmaps() => _view.Invalidate();

        /// <summary>Closes the popup and the ones opened from it; with all, the popups it was opened from too.
        /// The keyboard, when in the popup, goes back to the popup (or the ribbon) the closed ones were opened from.</summary>
        internal void ClosePopup(bool all)
        {
            if (!IsOpen) return;
            var args = new CancelEventArgs();
            HandleBackstageClosing(args);
            if (args.Cancel) return;
            foreach (var child in s_open.Where(p => p.ParentPopup == this).ToArray())
                child.ClosePopup(false);
            bool keyboard = ContainsFocus;
            var last = this;
            while (all && last.ParentPopup != null && last.ParentPopup.IsOpen) last = last.ParentPopup;
            var focus = last.FocusControl();
            s_open.Remove(this);
            if (s_open.Count == 0) Application.RemoveMessageFilter(s_outside);
            DetachElementHandlers();
            ReleaseItems();
            ClosedAt = DateTime.UtcNow;
            var parent = ParentPopup;
            Hide();
            _owner.OnDropDownClosed();
            if (all) parent?.ClosePopup(true);
            else if (parent != null && parent.IsOpen) parent.Activate();
            if (keyboard && focus != null && focus.CanFocus)
            {
                (focus.TopLevelControl as Form)?.Activate();
                focus.Focus();
            }
            if (s_open.Count == 0) _owner.Ribbon?.HideKeyTips();
        }

        /// <summary>While a popup is open: a mouse press (or wheel) outside every open popup closes the ones
        /// that hide on it (HideOnMouseDown, HideOnMouseWheel), unless it is on the element that opened them.</summary>
        sealed class OutsideMouse : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                const int WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204, WM_MBUTTONDOWN = 0x207, WM_MOUSEWHEEL = 0x20A,
                    WM_NCLBUTTONDOWN = 0xA1, WM_NCRBUTTONDOWN = 0xA4, WM_NCMBUTTONDOWN = 0xA7;
                bool wheel = m.Msg == WM_MOUSEWHEEL;
                if (!wheel && m.Msg != WM_LBUTTONDOWN && m.Msg != WM_RBUTTONDOWN && m.Msg != WM_MBUTTONDOWN
                    && m.Msg != WM_NCLBUTTONDOWN && m.Msg != WM_NCRBUTTONDOWN && m.Msg != WM_NCMBUTTONDOWN) return false;
                Point p = Control.MousePosition;
                if (s_open.Any(x => x.Bounds.Contains(p))) return false;
                foreach (var popup in s_open.ToArray())
                    if (popup.IsOpen && (wheel ? popup.HideOnMouseWheel : popup.HideOnMouseDown) && !popup._exclude.Contains(p))
                        popup.ClosePopup(false);
                return false;
            }
        }

        /// <summary>Closes every open popup.</summary>
        internal static void CloseAll()
        {
            foreach (var p in s_open.ToArray()) p.ClosePopup(false);
        }

        /// <summary>Selects the first item of the popup (as the Home key does) and gives it the keyboard.</summary>
        internal void SelectFirstSubItem()
        {
            Activate();
            OnKeyDown(new KeyEventArgs(Keys.Home));
        }

        /// <summary>A typed key tip clicks its item (a drop-down opens).</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || e.KeyChar <= ' ' || IsOverlapped) return;
            var target = C1Ribbon.FindKeyTip(_owner.PaneElement, e.KeyChar.ToString());
            if (target == null) return;
            e.Handled = true;
            if (this is GalleryPopup menu) menu.PressedListItem = target;
            target.PerformClick();
        }

        /// <summary>Alt or F10 shows or hides the key tips.</summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            var ribbon = _owner.Ribbon;
            if (ribbon == null || e.KeyCode != Keys.Menu && e.KeyCode != Keys.F10) return;
            if (ribbon.KeyTipsShown) ribbon.HideKeyTips(); else ribbon.ShowKeyTips();
            _view.Invalidate();
        }

        /// <summary>Keys go to the popup's key handling before the form uses them to move the focus; Escape
        /// that the popup leaves alone closes it.</summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            var e = new KeyEventArgs(keyData);
            OnKeyDown(e);
            if (!e.Handled && keyData == Keys.Escape)
            {
                ClosePopup(false);
                return true;
            }
            return e.Handled || base.ProcessDialogKey(keyData);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (!AllowsAutoHide || _showing) return;
            BeginInvoke((Action)(() =>
            {
                if (!IsOpen || IsResizing) return;
                for (var f = Form.ActiveForm as DropDownBase; f != null; f = f.ParentPopup)
                    if (f == this) return;
                ClosePopup(true);
            }));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var r = new Rectangle(0, 0, Width - Padding.Right + 1, Height - Padding.Bottom + 1);
            if (Padding.Right > 1)
                using (var shadow = new SolidBrush(Color.FromArgb(60, 0, 0, 0)))
                {
                    e.Graphics.FillRectangle(shadow, r.Right, Padding.Bottom, Padding.Right - 1, r.Height);
                    e.Graphics.FillRectangle(shadow, Padding.Bottom, r.Bottom, r.Width - Padding.Bottom, Padding.Bottom - 1);
                }
            using (var pen = new Pen(Color.FromArgb(198, 198, 198)))
                e.Graphics.DrawRectangle(pen, 0, 0, r.Width - 1, r.Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.Clear(Color.Transparent == BackColor ? Color.White : BackColor);
            if (Padding.Right > 1)
                using (var back = new SolidBrush(SystemColors.Control))
                {
                    e.Graphics.FillRectangle(back, Width - Padding.Right + 1, 0, Padding.Right, Height);
                    e.Graphics.FillRectangle(back, 0, Height - Padding.Bottom + 1, Width, Padding.Bottom);
                }
        }

        protected override bool ShowWithoutActivation => !HandleKeyboard;

        string ISupportUia.UiaName => _owner.UiaName;
        Rectangle ISupportUia.UiaBounds => Visible ? Bounds : Rectangle.Empty;
    }

    /// <summary>The view of a popup: it builds the automation items of the popup's content when the popup
    /// shows (or a UI Automation client asks for it).</summary>
    public class AccessibleViewBase : XView
    {
        /// <summary>The popup window the view is in.</summary>
        internal DropDownBase Popup => FindForm() as DropDownBase;

        /// <summary>The automation item of the view (null while none is made).</summary>
        protected virtual UiaItem AccessibleItem => null;

        /// <summary>Makes the automation items of the view's content under its owner's item.</summary>
        protected virtual void BuildChildItems() { }

        internal void OnPopupShown() => BuildChildItems();

        protected override void WndProc(ref Message m)
        {
            const int WM_GETOBJECT = 0x3D, UiaRootObjectId = -25;
            if (m.Msg == WM_GETOBJECT && m.LParam.ToInt64() == UiaRootObjectId)
            {
                BuildChildItems();
                if (AccessibleItem is IRawElementProviderSimple provider)
                {
                    m.Result = AutomationInteropProvider.ReturnRawElementProvider(Handle, m.WParam, m.LParam, provider);
                    return;
                }
            }
            base.WndProc(ref m);
        }
    }

    /// <summary>The popup of the application menu: its list entries; Up and Down move the pressed entry,
    /// Enter clicks it, a key tip clicks its entry, Escape closes.</summary>
    public class GalleryPopup : DropDownBase
    {
        internal GalleryPopup(XRibbonDropDownBase owner) : base(owner)
        {
            ShowDropShadow = true;
            HandleKeyboard = true;
            EnableSelection = true;
        }

        ElementList Entries => GetItemList(ItemListType.Items);

        internal override int MinimumWidth => 220;

        /// <summary>The entry pressed (by the mouse or the keyboard); it shows hot.</summary>
        internal object PressedListItem
        {
            get => _pressed;
            set
            {
                if (_pressed == value) return;
                XRibbonElement.SetHot(_pressed as Element, false);
                _pressed = value;
                XRibbonElement.SetHot(_pressed as Element, true);
            }
        }
        object _pressed;

        /// <summary>The list that holds the selection (its entries).</summary>
        internal object Selection => ((ApplicationMenuPane)Owner.PaneElement).List;

        /// <summary>Makes an element of the popup the pressed entry.</summary>
        internal void SelectElement(XRibbonElement element) => PressedListItem = element;

        protected override void ReleaseItems() => PressedListItem = null;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            var entries = Entries.Cast<Element>().Where(x => x.Visible && x.Enabled && x.HitTestable).ToList();
            int i = entries.IndexOf(_pressed as Element);
            switch (e.KeyCode)
            {
                case Keys.Down:
                case Keys.Up:
                    if (entries.Count == 0) break;
                    i = e.KeyCode == Keys.Down ? (i + 1) % entries.Count : (i <= 0 ? entries.Count - 1 : i - 1);
                    PressedListItem = entries[i];
                    e.Handled = true;
                    break;
                case Keys.Home:
                case Keys.End:
                    if (entries.Count == 0) break;
                    PressedListItem = entries[e.KeyCode == Keys.Home ? 0 : entries.Count - 1];
                    e.Handled = true;
                    break;
                case Keys.Enter:
                case Keys.Space:
                    (_pressed as XRibbonElement)?.PerformClick();
                    e.Handled = true;
                    break;
                case Keys.Escape:
                    ClosePopup(false);
                    e.Handled = true;
                    break;
            }
        }
    }

    /// <summary>The popup of a gallery: its drop-down pane. The arrow keys move the keyboard among the
    /// items, Enter picks the one with the keyboard, Escape closes.</summary>
    public class MenuPopup : DropDownBase
    {
        Element _focused;

        internal MenuPopup(XRibbonGallery owner) : base(owner)
        {
            ShowDropShadow = true;
            HandleKeyboard = true;
            EnableSelection = true;
            HideOnMouseDown = HideOnMouseWheel = true;
        }

        XRibbonGallery Gallery => (XRibbonGallery)Owner;
        GalleryDropDownPane Pane => (GalleryDropDownPane)Owner.PaneElement;

        /// <summary>Gives the keyboard to an item of the drop-down (shown hot); false when it isn't one.</summary>
        internal bool FocusItem(object item)
        {
            var element = item as Element;
            if (element == null || !element.IsChildOf(Pane)) return false;
            XRibbonElement.SetHot(_focused, false);
            _focused = element;
            XRibbonElement.SetHot(_focused, true);
            Pane.ScrollHost.ScrollIntoView(element);
            return true;
        }

        /// <summary>Gives the keyboard to an element of the drop-down (a sub-menu that closed).</summary>
        internal void SelectElement(XRibbonElement element) => FocusItem(element);

        protected override bool CalculatePopupBounds(ref int left, ref int top, ref int width, ref int height, Rectangle exclude)
        {
            var pane = Pane;
            int w = Math.Max(exclude.Width, LogicalToDeviceUnits(240));
            pane.ScrollPanel.Width = w;
            pane.ScrollPanel.ContentElement.Width = w - SystemInformation.VerticalScrollBarWidth;
            pane.ScrollPanel.Height = LogicalToDeviceUnits(170);
            pane.Width = pane.Height = -1;
            Rectangle screen = Screen.FromRectangle(exclude).WorkingArea;
            pane.GripOnTop = false;
            using (Graphics g = HostControl.CreateGraphics()) pane.Layout(g);
            if (exclude.Top + pane.Height > screen.Bottom && exclude.Bottom - pane.Height >= screen.Top)
            {
                pane.GripOnTop = true;
                using (Graphics g = HostControl.CreateGraphics()) pane.Layout(g);
            }
            pane.MinWidth = LogicalToDeviceUnits(120);
            pane.MinHeight = LogicalToDeviceUnits(80);
            int shadow = LogicalToDeviceUnits(4);
            width = pane.Width + shadow;
            height = pane.Height + shadow;
            left = Owner.IsRightToLeft ? exclude.Right - width : exclude.X;
            top = pane.GripOnTop ? exclude.Bottom - height : exclude.Top;
            left = Math.Max(screen.Left, Math.Min(left, screen.Right - width));
            return true;
        }

        protected override void ReleaseItems()
        {
            XRibbonElement.SetHot(_focused, false);
            _focused = null;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            var items = Pane.Items.Cast<Element>().Where(x => x.Visible).ToList();
            int i = items.IndexOf(_focused);
            int step = 0;
            switch (e.KeyCode)
            {
                case Keys.Left: step = Owner.IsRightToLeft ? 1 : -1; break;
                case Keys.Right: step = Owner.IsRightToLeft ? -1 : 1; break;
                case Keys.Up: step = -XRibbonGallery.ItemsPerRow; break;
                case Keys.Down: step = XRibbonGallery.ItemsPerRow; break;
                case Keys.Home: if (items.Count > 0) FocusItem(items[0]); e.Handled = true; return;
                case Keys.End: if (items.Count > 0) FocusItem(items[items.Count - 1]); e.Handled = true; return;
                case Keys.Enter:
                    (_focused as XRibbonElement)?.PerformClick();
                    e.Handled = true;
                    return;
                case Keys.Escape:
                    ClosePopup(false);
                    e.Handled = true;
                    return;
            }
            if (step != 0 && items.Count > 0)
            {
                FocusItem(items[i < 0 ? 0 : Math.Max(0, Math.Min(items.Count - 1, i + step))]);
                e.Handled = true;
            }
        }
    }
}
