/*
 * Hosts a backstage-style popup that covers the parent form's client area and lets the user move
 * through and open its entries. SelectDefaultItem rebuilds the entry list from the owner element:
 * the back button, then the tab panel children, then the command panel children. It also picks a
 * starting entry. From then on the keyboard handlers, SelectItem and the ItemSelected handler all
 * keep one shared _selectedElement in step. ReleaseItems undoes that state. The nested
 * DropDownView passes non-client mouse messages to the owner and supplies UI Automation children
 * for the backstage.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using C1.Framework;
using C1.Util.Win;
using C1.Win.Accessibility;
using C1.Win.Accessibility.Items;
using C1.Win.Ribbon;
using System.Linq;

internal class RibbonDropDownHost : DropDownBase
{
    /// <summary>
    /// Owner element taken once at construction. It provides BackButton, TabsPanel and
    /// CommandsPanel, and it receives the ScrollIntoView and ShowTabPage calls.
    /// </summary>
    DropDownOwner _viewElement;
    /// <summary>
    /// The one entry currently marked selected, or null before any selection and after
    /// ReleaseItems. Every path that replaces it first clears the old entry's IsSelected.
    /// </summary>
    RibbonDropDownItem _selectedElement;
    /// <summary>
    /// Rebuilt by each SelectDefaultItem in the order back button, tab panel items, command panel
    /// items. That order is the order Up, Down, Home and End walk through.
    /// </summary>
    List<RibbonDropDownItem> _menuItemList = new List<RibbonDropDownItem>();

    /// <summary>
    /// HostControl is cast to DropDownView, the type CreateView returns, and given the same owner
    /// element. This lets its message and automation code reach NonClient, BackButton and
    /// TabsPanel.
    /// </summary>
    public RibbonDropDownHost(DropDownParent owner) : base(owner) 
    {
        _viewElement = owner.ViewElement;
        ((DropDownView)HostControl).Owner = _viewElement;
        lv_ = true;
        lt_ = true;
        mf_ = true;
        md_ = true;
        lu_ = true;

        ah = true;
    }

    #region render menu position
    /// <summary>
    /// The source rectangle is ignored and the popup takes the whole client rectangle of
    /// ParentForm. For example, a form with an 800 by 600 client area gives left 0, top 0, width
    /// 800 and height 600, since a client rectangle always starts at 0,0.
    /// </summary>
    override protected bool CalculatePopupBounds(ref int left, ref int top, ref int width, ref int height, Rectangle source)
    {
        HostControl.AutoSizeElement = AutoSizeElement.Both;
        left = ParentForm.ClientRectangle.X;
        top = ParentForm.ClientRectangle.Y;
        width = ParentForm.ClientRectangle.Width;
        height = ParentForm.ClientRectangle.Height;
        return true;
    }

    /// <summary>
    /// Raise the <see cref="DpiChangedAfterParent"/> event.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnDpiChangedAfterParent(EventArgs e)
    {
        base.OnDpiChangedAfterParent(e);
        // Only a popup that is showing recomputes its bounds and repaints after a DPI change; a
        // hidden one waits until it is next shown.
        if (Visible)
        {
            UpdateBounds();
            RefreshView();
        }
    }
    #endregion

    protected override bool AllowsAutoHide
    {
        get
        {
            return false;
        }
    }

    internal override XView CreateView()
    {
        return new DropDownView();
    }

    protected override void SelectDefaultItem()
    {
        // Clearing first stops the list growing across repeated calls. The back button is added
        // directly, so unlike the panel children it gets no ItemSelected handler.
        _menuItemList.Clear();
        _menuItemList.Add((RibbonDropDownItem)_viewElement.BackButton);
        AddMenuItem(_viewElement.TabsPanel.Children);
        AddMenuItem(_viewElement.CommandsPanel.Children);

        // An entry already IsSelected takes priority. Only if none is visible and enabled
        // is the first entry with HasPage chosen. If neither exists, nothing is selected.
        var item = VisibleItems.FirstOrDefault(x => x.IsSelected == true);
        if (item != null)
        {
            // No scrolling happens here because tosel is left false. ShowPage runs even when
            // SelectItem returns false because the entry was already selected.
            SelectItem(item);
            item.ShowPage();
        }
        else
        {
            item = VisibleItems.FirstOrDefault(x => x.HasPage == true);
            if (item != null)
            {
                SelectItem(item);
                item.ShowPage();
            }
        }

        // The base call comes last, after the list and the starting selection exist.
        base.SelectDefaultItem();
    }

    protected override void HandleBackstageClosing(System.ComponentModel.CancelEventArgs e)
    {
        // Only a backstage owner gets its closing handler. The same CancelEventArgs then goes to
        // the base, so a cancel set by the backstage is seen there too.
        C1BackstageView bs = Owner.RibbonItem as C1BackstageView;
        if(bs!=null)
        {
            bs.OnClosing(e);
        }
        base.HandleBackstageClosing(e);
    }

    /// <summary>
    /// Reverses what SelectDefaultItem set up. The selection is cleared and every listed entry's
    /// handler removed, but the list itself stays until the next SelectDefaultItem clears it.
    /// </summary>
    protected override void ReleaseItems()
    {
        base.ReleaseItems();

        if (_selectedElement != null)
        {
            _selectedElement.IsSelected = false;
            _selectedElement = null;
        }

        foreach (RibbonDropDownItem item in _menuItemList)
        {
            item.ItemSelected -= new EventHandler(_OnMenuItemSelected);
        }
    }

    #region keyboard
    protected override void OnKeyDown(KeyEventArgs e)
    {
        // The right-to-left setting is read before the base handler runs, because that call may
        // change it. Left and Right use it in opposite ways: when it is set Left acts, and when it
        // is clear Right acts. So only one of the two opens an entry.
        bool rightToLeft = Owner.IsRightToLeft;
        base.OnKeyDown(e);
        // Keys that the base class has handled, or that arrive while IsOverlapped is set, are left alone.
        // An unhandled key falls through the switch so other handlers can still see it.
        if (e.Handled || IsOverlapped)
            return;

        switch (e.KeyCode)
        {
            // Space and Return both click a selected XRibbonButton, but the key counts as handled
            // only when a page was opened.
            case Keys.Space:
                if (!_EnterKeyDown())
                    break;
                e.Handled = true;
                return;
            case Keys.Return:
                if (!_EnterKeyDown())
                    break;
                e.Handled = true;
                return;
            case Keys.Left:
                if (!rightToLeft || !_MoveKeyDown())
                    break;
                e.Handled = true;
                return;
            // Escape is always marked handled, whatever entry is selected.
            case Keys.Escape:
                // Clearing lu_ before ClosePopup(false) gives this close a different state from the other
                // close paths.
                lu_ = false;
                ClosePopup(false);
                e.Handled = true;
                return;
            case Keys.Right:
                if (rightToLeft || !_MoveKeyDown())
                    break;
                e.Handled = true;
                return;
            case Keys.Up:
                if (!_UpKeyDown())
                    break;
                e.Handled = true;
                return;
            case Keys.Down:
                if (!_DownKeyDown())
                    break;
                e.Handled = true;
                return;
            case Keys.Home:
                if (!_HomeKeyDown())
                    break;
                e.Handled = true;
                return;
            case Keys.End:
                if (!_EndKeyDown())
                    break;
                e.Handled = true;
                return;
        }
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        base.OnKeyPress(e);

        // KeyChar values up to and including space are skipped, so only printable characters
        // trigger a mnemonic search. The key is handled only if the found element says it handled
        // the mnemonic.
        if (e.Handled || IsOverlapped || e.KeyChar <= ' ')
            return;

        IMnemonicElement mnemonicElement = C1.Framework.Element.FindMnemonic(_viewElement, e.KeyChar);
        if (mnemonicElement != null)
            e.Handled = mnemonicElement.HandleMnemonic();
    }
    #endregion

    #region private methods
    /// <summary>
    /// Evaluated lazily, so each enumeration reflects the current Visible and Enabled state;
    /// entries that are not an Element are left out. Navigation takes a ToList snapshot for its
    /// index arithmetic.
    /// </summary>
    private IEnumerable<RibbonDropDownItem> VisibleItems
    {
        get
        {
            return _menuItemList.Where(x => { var element = (x as Element); return element != null && element.Visible && element.Enabled; });
        }
    }

    /// <summary>
    /// Only RibbonDropDownItem children are kept, in panel order. Each gets _OnMenuItemSelected
    /// subscribed, so an entry that selects itself updates _selectedElement.
    /// </summary>
    void AddMenuItem(ElementList list)
    {
        foreach (var item in (ArrayList)list)
        {
            RibbonDropDownItem menuItem = item as RibbonDropDownItem;
            if (menuItem != null)
            {
                menuItem.ItemSelected += new EventHandler(_OnMenuItemSelected);
                _menuItemList.Add(menuItem);
            }
        }
    }

    /// <summary>
    /// Keeps _selectedElement in step when an item selects itself, for example by mouse. The
    /// previous item's IsSelected is cleared so only one entry shows as selected.
    /// </summary>
    private void _OnMenuItemSelected(object sender, EventArgs e)
    {
        // A backstage tab that raises the event also has its page shown by the owner.
        BackstageTabElement menu = sender as BackstageTabElement;
        if (menu != null)
            _viewElement.ShowTabPage(menu);
        
        // Unlike SelectItem, this neither sets IsSelected on the sender nor scrolls, because the
        // sender is taken as already selected.
        RibbonDropDownItem item = sender as RibbonDropDownItem;
        if (_selectedElement != item)
        {
            if(_selectedElement != null)
                _selectedElement.IsSelected = false;
            _selectedElement = item;
        }
    }

    private bool _EnterKeyDown()
    {
        (_selectedElement as XRibbonButton)?.PerformClick();
        return _ExecuteExpandedSelectedItem();
    }

    /// <summary>
    /// Left and Right never move the selection. They only open the page of the selected entry.
    /// </summary>
    private bool _MoveKeyDown()
    {
        return _ExecuteExpandedSelectedItem();
    }

    /// <summary>
    /// When the selected entry's page is closed, Home opens that page instead of moving. Otherwise
    /// it selects and scrolls to the first visible entry. With nothing selected Home does nothing.
    /// </summary>
    private bool _HomeKeyDown()
    {
        if (_selectedElement == null)
            return false;
        // The same check appears in Up and Down: when the selected entry has both HasPage and PageHasFocus set,
        // navigation keys do nothing here.
        if (_selectedElement != null && _selectedElement.HasPage && _selectedElement.PageHasFocus)
            return false;

        return !_ExecuteExpandedSelectedItem() && SelectItem(VisibleItems.FirstOrDefault(),true);
    }

    /// <summary>
    /// Mirrors Home but targets the last visible entry.
    /// </summary>
    private bool _EndKeyDown()
    {
        if (_selectedElement == null)
            return false;
        if (_selectedElement != null && _selectedElement.HasPage && _selectedElement.PageHasFocus)
            return false;
        // expand selected item
        return !_ExecuteExpandedSelectedItem() && SelectItem(VisibleItems.LastOrDefault(), true);
    }

    /// <summary>
    /// With nothing selected, Down picks the first visible entry and counts as handled. Otherwise
    /// it steps forward and wraps: with three entries and the third selected, IndexOf gives 2, plus
    /// one is 3, past Count-1, so index becomes 0. A selected entry no longer visible gives -1 plus
    /// one, which is 0, the first entry.
    /// </summary>
    private bool _DownKeyDown()
    {
        if (!VisibleItems.Any())
            return false;

        if (_selectedElement != null && _selectedElement.HasPage && _selectedElement.PageHasFocus)
            return false;

        if (_selectedElement == null)
        {
            SelectItem(VisibleItems.First(),true);
            return true;
        }

        var list = VisibleItems.ToList();
        int index = list.IndexOf(_selectedElement) + 1;
        // jump to first part
        if (index > list.Count - 1)
            index = 0;
        return SelectItem(list[index], true);
    }

    /// <summary>
    /// Mirrors Down. From index 0, minus one gives -1, which wraps to Count-1. An invisible
    /// selected entry gives -1 minus one, which is -2, which also wraps to the last entry.
    /// </summary>
    private bool _UpKeyDown()
    {
        if (!VisibleItems.Any())
            return false;
        if (_selectedElement != null && _selectedElement.HasPage && _selectedElement.PageHasFocus)
            return false;

        if (_selectedElement == null)
        {
            SelectItem(VisibleItems.Last(),true);
            return true;
        }

        var list = VisibleItems.ToList();
        int index = list.IndexOf(_selectedElement) - 1;
        if (index < 0)
            index = list.Count - 1;
        return SelectItem(list[index], true);
    }

    /// <summary>
    /// Acts only when HasPage is set and PageHasFocus is clear, the reverse of the PageHasFocus check that blocks navigation.
    /// </summary>
    private bool _ExecuteExpandedSelectedItem()
    {
        if (_selectedElement != null && _selectedElement.HasPage && !_selectedElement.PageHasFocus)
        {
            _selectedElement.ShowPage();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false when element is already selected, so a key can report unhandled. For example,
    /// Down with a single visible entry wraps onto that same entry and returns false. Passing tosel
    /// as true also scrolls the entry into view.
    /// </summary>
    private bool SelectItem(RibbonDropDownItem element, bool tosel=false)
    {
        if(element != _selectedElement)
        {
            if (_selectedElement != null)
                _selectedElement.IsSelected = false;
            _selectedElement = element;
            if(tosel)
                _viewElement.ScrollIntoView((Element)element);
            // An entry already marked IsSelected that is a backstage tab only tells the owner to show that
            // tab, and its flag is left as it is.
            if (element.IsSelected)
            {
                BackstageTabElement menu = element as BackstageTabElement;
                if (menu != null)
                {
                    _viewElement.ShowTabPage(menu);
                    return true;
                }
            }
            // Every other entry gets its IsSelected set here, after the previous entry was
            // cleared.
            element.IsSelected = true;
            return true;
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Popup control for the host. Owner must be set before non-client messages arrive, since
    /// WndProc reads Owner.NonClient.
    /// </summary>
    internal class DropDownView : AccessibleViewBase, ISupportUiaContainer
    {
        DropDownOwner _menuView;
        /// <summary>
        /// Null whenever Owner is null.
        /// </summary>
        C1BackstageView _BackstageView
        {
            get { return Owner?.BackstageView; }
        }

        /// <summary>
        /// Lets code outside the view raise MouseEnter, which is otherwise protected.
        /// </summary>
        internal void RaiseMouseEnter()
        {
            OnMouseEnter(EventArgs.Empty);
        }

        internal DropDownOwner Owner
        {
            get { return _menuView; }
            set { _menuView = value; }
        }

        /// <summary>
        /// Each non-client mouse message goes first to Owner.NonClient. When it reports the message
        /// handled, base processing is skipped.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // pass mouse events to ribbon control
                case (int)Win32.WM.WM_NCLBUTTONUP:
                    if ((Owner.NonClient.ButtonUp(ref m)))
                        return;
                    break;
                case (int)Win32.WM.WM_NCLBUTTONDOWN:
                    if ((Owner.NonClient.ButtonDown(ref m)))
                        return;
                    break;
                case (int)Win32.WM.WM_NCMOUSEMOVE:
                    if ((Owner.NonClient.MouseMove(ref m)))
                        return;
                    break;
                // The screen point in LParam is converted to client coordinates and hit-tested. A
                // see-through element answers -1, HTTRANSPARENT, so the mouse reaches the window
                // beneath.
                case (int)Win32.WM.WM_NCHITTEST:
                    int x = Win32.GET_X_LPARAM(m.LParam);
                    int y = Win32.GET_Y_LPARAM(m.LParam);
                    var point = PointToClient(new Point(x, y));
                    var e = HitTest(point);
                    if (Owner.IsSeeThrough(e))
                    {
                        m.Result = new IntPtr(-1);
                        return;
                    }

                    if ((Owner.NonClient.HitTest(ref m)))
                        return;
                    break;

            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Looks up an automation item already registered for this view under the backstage.
        /// </summary>
        protected override UiaItem AccessibleItem
        {
            get
            {
                return RibbonAutomationContainer.FindItem(_BackstageView, this);
            }
        }

        /// <summary>
        /// A group is built only once. It is skipped when this view already has an item, or when
        /// there is no backstage or no automation container for it.
        /// </summary>
        protected override void BuildChildItems()
        {
            if (AccessibleItem != null || _BackstageView == null || RibbonAutomationContainer.FindContainer(_BackstageView) == null)
                return;

            UiaGroup group = new UiaGroup(RibbonAutomationContainer.FindContainer(_BackstageView), base.Popup, base.Popup, this, null, this, this);
            group.Initialize();
        }

        /// <summary>
        /// Children are exposed to automation in this order: back button, tabs panel as a pane,
        /// then the backstage's LeftBottomPaneItems appended by CreateItemsFromCollection.
        /// </summary>
        IEnumerable<UiaItem> ISupportUiaContainer.GetInnerItems(UiaItemContainer parent)
        {
            List<UiaItem> items = new List<UiaItem>();

            items.Add(new UiaButton(parent, (ISupportUia)this.Owner.BackButton, (IUiaButton)this.Owner.BackButton));
            items.Add(new UiaPane(parent, this.Owner.TabsPanel, this.Owner.TabsPanel, null, null, null, null, null, this.Owner.TabsPanel));
            RibbonAutomationContainer.CreateItemsFromCollection(parent, _BackstageView.LeftBottomPaneItems, items);

            return items;
        }
    }
}
