/*
 * Hosts a ribbon drop-down pane (menus, split-button menus, filter lists) as a popup window that
 * can be driven by keyboard and mouse. When shown, AttachElementHandlers gathers the visible,
 * enabled items into NavigableElements in pane order and subscribes to their hot-state changes.
 * Arrow, Home and End keys move the selection through that list and wrap at the ends. Hovering an
 * item adopts it as the selection, and the _selectedElement field is shared by the keyboard and
 * mouse paths. CalculatePopupBounds measures the pane, can limit the visible rows, and places the
 * popup inside the screen's working area. A nested view class exposes the items to UI Automation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Accessibility;
using C1.Win.Accessibility.Items;
using C1.Win.Ribbon;

#nullable disable

internal class DropDownPopupHost : DropDownBase
{
    /// <summary>
    /// Pane element of the owning drop-down; it is null when the owner's PaneElement is not a
    /// DropDownPane.
    /// </summary>
    protected DropDownPane Pane;
    private XRibbonElement _selectedElement;
    /// <summary>
    /// Keyboard navigation order, built in AttachElementHandlers and emptied in
    /// DetachElementHandlers.
    /// </summary>
    internal List<XRibbonElement> NavigableElements = new List<XRibbonElement>();

    public DropDownPopupHost(XRibbonDropDownBase owner) : base(owner)
    {
        Pane = owner.PaneElement as DropDownPane;
        ShowDropShadow = true;
        EnableSelection = true;

        HandleKeyboard = true;
        HideOnMouseDown = true;
        HideOnMouseWheel = true;
    }

    //----------------------------------------------------------------------
    internal XRibbonElement SelectedElement
    {
        get => _selectedElement;
        // Setting the property highlights the element, scrolls it into view, and moves the
        // selector. IsMouseOperating is raised for the whole update so that the IsHotChanged
        // events raised here are ignored by ElementIsHotChanged. Setting null only stores null and
        // leaves the old element's hot state as it is.
        set
        {
            if (value != _selectedElement)
            {
                _selectedElement = value;
                if (_selectedElement != null)
                {
                    IsMouseOperating = true;

                    // Only the inner part that shows the highlight is marked hot, chosen by the
                    // element type. DropDownButton is tested before the general
                    // XRibbonDropDownBase case so that its stretch part is lit as well.
                    if (_selectedElement is XRibbonButton)
                        XRibbonElement.SetHot(((XRibbonButton)_selectedElement).InnerElement, true);
                    else if (_selectedElement is XRibbonSplitButton)
                        XRibbonElement.SetHot(((XRibbonSplitButton)_selectedElement).ButtonInnerElement, true);
                    else if (_selectedElement is DropDownButton)
                    {
                        XRibbonElement.SetHot(((XRibbonDropDownBase)_selectedElement).HeaderElement, true);
                        ((DropDownButton)_selectedElement).StretchElement.IsHot = true;
                    }
                    else if (_selectedElement is XRibbonDropDownBase)
                        XRibbonElement.SetHot(((XRibbonDropDownBase)_selectedElement).HeaderElement, true);

                    // Looks for the nearest visible item above the selection. If that item is a
                    // ScrollAnchor, it is scrolled into view first so the anchor stays on screen
                    // along with the selection. For example, with items [A, anchor, B], selecting
                    // B gives prevIndex 1, so the anchor and then B are scrolled into view.
                    int prevIndex;
                    Element parent = _selectedElement.Parent;
                    ElementList items = Pane.ItemElements;
                    // Inside a container, only the first visible child looks above the container
                    // itself. For any later child, prevIndex becomes -1, so no anchor is scrolled.
                    if (parent is ElementContainer)
                    {
                        prevIndex = parent.Children.IndexOf(_selectedElement) - 1;
                        while (prevIndex >= 0 && !parent.Children[prevIndex].Visible)
                            prevIndex--;
                        if (prevIndex < 0)
                            prevIndex = items.IndexOf(parent) - 1;
                        else
                            prevIndex = -1;
                    }
                    else
                        prevIndex = items.IndexOf(_selectedElement) - 1;

                    while (prevIndex >= 0 && !items[prevIndex].Visible)
                        prevIndex--;
                    if (prevIndex >= 0 && items[prevIndex] is ScrollAnchor)
                        Pane.SizeContent.ScrollIntoView(items[prevIndex]);
                    Pane.SizeContent.ScrollIntoView(_selectedElement);

                    Pane.Selector.UpdateSelection(_selectedElement);

                    IsMouseOperating = false;
                }
            }
        }
    }

    /// <summary>
    /// Clears the field first so the setter runs even when the element is already selected, which
    /// reapplies its hot state and scrolling.
    /// </summary>
    internal void SelectElement(XRibbonElement element)
    {
        _selectedElement = null;
        SelectedElement = element;
    }

    //----------------------------------------------------------------------
    protected override Image DropDownImage
    {
        get
        {
            _ = Owner.RibbonItem.RibbonControl;
            return base.DropDownImage;
        }
    }

    //----------------------------------------------------------------------
    protected override bool CalculatePopupBounds(ref int left, ref int top, ref int width, ref int height, Rectangle exclude)
    {
        // Minimum width and row limit come only from a standalone menu or split button. A split
        // part keeps both at zero.
        int minWidth = 0, rows = 0;
        if (!Owner.IsSplitPart)
        {
            if (Owner is XRibbonMenu menu)
            {
                minWidth = LogicalToDeviceUnits(menu.MinItemsWidth);
                rows = menu.MinItemsHeight;
            }
            else if (Owner is XRibbonSplitButton splitButton)
            {
                minWidth = LogicalToDeviceUnits(splitButton.MenuMinItemsWidth);
                rows = splitButton.MenuMinItemsHeight;
            }
        }

        var panel = Pane.SizeContent;
        // Resets the scroll offset, and sets a size of -1 so the layout below measures the content
        // from scratch.
        panel.ScrollPosition = Point.Empty;
        panel.Width = panel.Height = -1;

        // A minimum width below 100 logical units is ignored. Otherwise the selectors and panel
        // are fixed to that width and laid out once, so the measurement below wraps to it.
        if (minWidth >= LogicalToDeviceUnits(100))
        {
            HostControl.AutoSizeElement = AutoSizeElement.Both;
            width = minWidth;
            Pane.Selector.Width = width;
            Pane.InnerSelector.Width = width;
            panel.Width = width;
            using (Graphics g = HostControl.CreateGraphics())
            {
                panel.Layout(g);
            }
            RecycleChildrenBitmaps();
        }

        using (Graphics g = HostControl.CreateGraphics())
        {
            panel.Layout(g);
        }
        width = panel.Width;
        height = panel.Height;

        // Limits the height to the first `rows` visible leaf items by subtracting the heights of
        // the rest. Room for one selector scroll button is then added back. For example, with five
        // items 20 high and rows = 3, the height goes from 100 to 60 plus ButtonSize. If there are
        // no more items than rows, the height is unchanged.
        if (rows > 0 && Pane.ItemElements.Count > 0)
        {
            var itemsHeight = new List<int>(Pane.ItemElements.Count);
            CollectScrollableHeight(itemsHeight, Pane.ItemElements);
            int i = itemsHeight.Count;
            while (i > rows)
            {
                i--;
                height -= itemsHeight[i];
            }
            if (i < itemsHeight.Count)
                height += Pane.Selector.ButtonSize;
        }

        Pane.Selector.Size = new Size(width, height);
        int headerSize = 0;
        if (Owner.HasHeaderElement && !Owner.InQat)
        {
            headerSize = Pane.Header.Height;
            Pane.Header.Width = panel.Width;
        }
        // OwnerViewHeight is the header plus at most 72 logical units of content. ViewHeight is
        // the header plus the full, unclipped panel height.
        Pane.OwnerViewHeight = headerSize + Math.Min(height, LogicalToDeviceUnits(72));
        Pane.ViewHeight = headerSize + panel.Height;

        height += headerSize;

        // The drop shadow needs 4 logical units on the right and bottom, so both sizes are
        // enlarged.
        int shadowSize = LogicalToDeviceUnits(4);
        width += shadowSize;
        height += shadowSize;

        Rectangle excludeRect = exclude;
        Rectangle screenRect = Screen.FromRectangle(excludeRect).WorkingArea;
        // Set when the popup had to be shifted or moved to the other side to fit. It is stored in
        // Pane.IsCorrectChanged.
        bool correctChanged = false;

        bool rightToLeft = Owner.IsRightToLeft;
        int offset = LogicalToDeviceUnits(1);

        // A side-opening popup sits just right of the owner, or just left of it in right-to-left
        // mode, and switches sides if it would leave the screen.
        if (Owner.OpensToSide)
        {
            if (!rightToLeft)
            {
                left = excludeRect.Right + offset;
                if (left + width > screenRect.Right)
                    left = excludeRect.Left - width - offset;
            }
            else
            {
                left = excludeRect.Left - width - offset;
                if (left < screenRect.Left)
                    left = excludeRect.Right + offset;
            }
            top = excludeRect.Top;
            // The popup is first moved up to fit. If it is taller than the working area, it is
            // pinned to the top and shortened, and the selector gets the remaining height minus
            // the header and shadow so its content scrolls.
            if (top + height > screenRect.Bottom)
            {
                top = screenRect.Bottom - height;
                if (top >= screenRect.Top)
                    correctChanged = true;
                else
                {
                    top = screenRect.Top;
                    height = screenRect.Bottom - top;
                    Pane.Selector.Height = height - headerSize - shadowSize;
                }
            }
        }
        else
        {
            switch (Owner.DropDownAlignment)
            {
                // Default alignment right-aligns a popup narrower than the owner and left-aligns a
                // wider one, mirrored in right-to-left mode. For example, an owner at X = 100 with
                // width 200 and a popup 150 wide gives left = 300 - 150 = 150.
                case DropDownAlignment.Default:
                    if (width < excludeRect.Width)
                        left = !rightToLeft ? excludeRect.Right - width : excludeRect.X;
                    else
                        left = !rightToLeft ? excludeRect.X : excludeRect.Right - width;
                    break;
                case DropDownAlignment.Left:
                    left = !rightToLeft ? excludeRect.X : excludeRect.Right - width;
                    break;
                case DropDownAlignment.Center:
                    left = excludeRect.X + (excludeRect.Width - width) / 2;
                    break;
                case DropDownAlignment.Right:
                    left = !rightToLeft ? excludeRect.Right - width : excludeRect.X;
                    break;
            }

            // The right edge is clamped first and the left edge last, so a popup wider than the
            // screen starts at the screen's left edge.
            if (left + width > screenRect.Right)
                left = screenRect.Right - width;

            if (ShowBalloon)
            {
                // for balloon popup show it above by default
                top = excludeRect.Top - height;
                correctChanged = true;

                if (top < screenRect.Top)
                {
                    top = screenRect.Top;
                }
            }
            else
            {
                // Opens below the owner and flips above it if there is no room. If neither fits,
                // it stays below and is shortened to the screen bottom, and the selector is
                // reduced by the header and shadow.
                top = excludeRect.Bottom;
                if (top + height > screenRect.Bottom)
                {
                    top = excludeRect.Top - height;
                    if (top >= screenRect.Top)
                        correctChanged = true;
                    else
                    {
                        top = excludeRect.Bottom;
                        height = screenRect.Bottom - top;
                        Pane.Selector.Height = height - headerSize - shadowSize;
                    }
                }
            }
        }

        if (left < screenRect.Left)
            left = screenRect.Left;

        Pane.IsCorrectChanged = correctChanged;

        return true;
    }

    internal override XView CreateView()
    {
        return new DropDownAccessibleView();
    }

    protected override void AttachElementHandlers()
    {
        // Only items that are both visible and enabled are listed. Containers add every one of
        // their children, each treated as an XRibbonToggleButton.
        NavigableElements.Clear();
        foreach (Element i in Pane.ItemElements)
        {
            if (!i.Visible | !i.Enabled)
                continue;
            if (i is XRibbonButton || i is XRibbonDropDownBase)
            {
                var element = (XRibbonElement)i;
                NavigableElements.Add(element);
                element.IsHotChanged += ElementIsHotChanged;
            }
            else if (i is ElementContainer)
            {
                foreach (XRibbonToggleButton item in ((ElementContainer)i).Children)
                {
                    NavigableElements.Add(item);
                    item.IsHotChanged += ElementIsHotChanged;
                }
            }
        }

        // Drops any previous selection and its hot state before the base class attaches its own
        // handlers.
        RefreshHotElements();

        base.AttachElementHandlers();
    }

    protected override void DetachElementHandlers()
    {
        // Tears down in the reverse order of AttachElementHandlers, clearing the hot state while
        // the element handlers are still subscribed.
        base.DetachElementHandlers();

        RefreshHotElements();
        for (int n = 0; n < NavigableElements.Count; n++)
        {
            var element = NavigableElements[n];
            element.IsHotChanged -= ElementIsHotChanged;
        }
        NavigableElements.Clear();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        bool rightToLeft = Owner.IsRightToLeft;

        // The base class handles the key first. Keys are processed here only when the base left
        // them unhandled and the popup is not overlapped.
        base.OnKeyDown(e);

        if (!e.Handled && !IsOverlapped)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    // While the selected drop-down button has its own popup open or its editor
                    // focused, Enter is left to that child.
                    if (IsActiveItemOpened || IsActiveItemFocused)
                        break;
                    // Buttons are clicked. Other drop-downs fall through to Right, which opens
                    // them and selects their first item.
                    if (SelectedElement is XRibbonButton || SelectedElement is XRibbonSplitButton || SelectedElement is DropDownButton)
                    {
                        SelectedElement.PerformClick();
                        e.Handled = true;
                    }
                    else
                        goto case Keys.Right;
                    break;

                case Keys.Escape:
                    // Escape first closes an open child popup. When an editor is focused and
                    // ControlLostFocus is set, the key is left unhandled. Otherwise this popup
                    // closes and the owner is selected again in its parent popup, so focus steps
                    // back one level.
                    if (IsActiveItemOpened)
                        ((DropDownButton)SelectedElement).DropDownControl.ClosePopup(false);
                    else if (IsActiveItemFocused && ((DropDownButton)SelectedElement).ControlLostFocus)
                        break;
                    else
                    {
                        ClosePopup(false);

                        var owner = Owner;
                        if (owner.ParentMenuBase is DropDownPopupHost)
                            ((DropDownPopupHost)owner.ParentMenuBase).SelectElement(owner);
                        else if (owner.ParentMenuBase is GalleryPopup)
                            ((GalleryPopup)owner.ParentMenuBase).SelectElement(owner);
                        else if (owner.ParentMenuBase is MenuPopup)
                            ((MenuPopup)owner.ParentMenuBase).SelectElement(owner);
                    }
                    e.Handled = true;
                    break;

                case Keys.Left:
                    if (IsActiveItemFocused)
                        break;
                    // In left-to-right mode, Left moves into an open child popup. When the focused
                    // control is a drop-down, Left instead acts as Escape and returns to the
                    // parent. In right-to-left mode, Left opens the selected drop-down the way
                    // Right does.
                    if (!rightToLeft)
                    {
                        if (IsActiveItemOpened)
                        {
                            ((DropDownButton)SelectedElement).DropDownControl.SelectFirstSubItem();
                            e.Handled = true;
                        }
                        else if (FocusControl() is DropDownBase)
                            goto case Keys.Escape;
                    }
                    else
                    {
                        if (SelectedElement is XRibbonDropDownBase)
                        {
                            var item = (XRibbonDropDownBase)SelectedElement;
                            item.OpenDropDown();
                            if (item.DropDownControl is DropDownPopupHost _control)
                            {
                                // Opening may not show the child popup, for example when the child
                                // has no navigable items, so the first item is selected only when
                                // it is visible and has items.
                                if (_control.Visible && _control.NavigableElements.Count > 0)
                                    _control.SelectedElement = _control.NavigableElements[0];
                            }
                            e.Handled = true;
                        }
                    }
                    break;

                case Keys.Right:
                    if (IsActiveItemFocused)
                        break;
                    if (!rightToLeft)
                    {
                        if (SelectedElement is XRibbonDropDownBase)
                        {
                            var item = (XRibbonDropDownBase)SelectedElement;
                            item.OpenDropDown();
                            if (item.DropDownControl is DropDownPopupHost _control)
                            {
                                if (_control.Visible && _control.NavigableElements.Count > 0)
                                    _control.SelectedElement = _control.NavigableElements[0];
                            }
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        if (IsActiveItemOpened)
                        {
                            ((DropDownButton)SelectedElement).DropDownControl.SelectFirstSubItem();
                            e.Handled = true;
                        }
                        else if (FocusControl() is DropDownBase)
                            goto case Keys.Escape;
                    }
                    break;

                // Up and Down are always marked handled so they do not reach other handlers, even
                // when the list is empty. They are skipped only while a child popup is open.
                case Keys.Up:
                    if (IsActiveItemOpened)
                        break;
                    if (NavigableElements.Count > 0)
                        SelectPreviousItem();
                    e.Handled = true;
                    break;

                case Keys.Down:
                    if (IsActiveItemOpened)
                        break;
                    if (NavigableElements.Count > 0)
                        SelectNextItem();
                    e.Handled = true;
                    break;

                case Keys.Home:
                    if (IsActiveItemOpened || IsActiveItemFocused)
                        break;
                    if (NavigableElements.Count > 0)
                        SelectFirstItem();
                    e.Handled = true;
                    break;

                case Keys.End:
                    if (IsActiveItemOpened || IsActiveItemFocused)
                        break;
                    if (NavigableElements.Count > 0)
                        SelectLastItem();
                    e.Handled = true;
                    break;
            }
        }
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        base.OnKeyPress(e);

        // Only printable characters above the space are treated as mnemonics. The current
        // highlight is cleared before the matching item handles the key.
        if (!e.Handled && !IsOverlapped && e.KeyChar > ' ')
        {
            var mne = Element.FindMnemonic(Pane, e.KeyChar);
            if (mne != null)
            {
                RefreshHotElements();
                e.Handled = mne.HandleMnemonic();
            }
        }
    }

    //----------------------------------------------------------------------
    private void ElementIsHotChanged(object sender, EventArgs e)
    {
        // While the selection setter or RefreshHotElements is running, the hot changes they cause
        // are ignored.
        if (!IsMouseOperating)
        {
            var element = (XRibbonElement)sender;
            // When the mouse leaves the selected item, the selection is cleared. When the mouse
            // enters another item, that item becomes the selection through the field, because it
            // is already hot, and then it is scrolled into view.
            if (element == _selectedElement && !element.IsHot)
            {
                IsMouseOperating = true;
                RefreshHotElements();
                IsMouseOperating = false;
            }
            else if (element.IsHot && element != _selectedElement)
            {
                _selectedElement = element;
                Pane.SizeContent.ScrollIntoView(element);

                Pane.Selector.UpdateSelection(element);
            }
        }
    }

    /// <summary>
    /// Flattens containers recursively and adds one height per visible leaf item, in display order.
    /// The row limit in CalculatePopupBounds counts these entries.
    /// </summary>
    private void CollectScrollableHeight(List<int> yScrollPoints, ElementList elements)
    {
        for (int i = 0; i < elements.Count; i++)
        {
            Element control = elements[i];
            if (control.Visible)
            {
                if (control is ElementContainer)
                    CollectScrollableHeight(yScrollPoints, ((ElementContainer)control).Children);
                else
                    yScrollPoints.Add(control.Height);
            }
        }
    }

    private void RefreshHotElements()
    {
        // Clears the hot flag on each part the setter or the mouse may have lit, by element type,
        // including stretch parts. Other element types are only unselected.
        if (_selectedElement != null)
        {
            if (_selectedElement is XRibbonButton)
            {
                var item = (XRibbonButton)_selectedElement;
                XRibbonElement.SetHot(item.InnerElement, false);
                if (item.IsStretched)
                    item.StretchElement.IsHot = false;
            }
            else if (_selectedElement is XRibbonSplitButton)
            {
                var item = (XRibbonSplitButton)_selectedElement;
                XRibbonElement.SetHot(item.ButtonInnerElement, false);
                XRibbonElement.SetHot(item.HeaderElement, false);
                if (item.IsStretched)
                    item.SplitStretchElement.IsHot = false;
            }
            else if (_selectedElement is DropDownButton)
            {
                var item = (DropDownButton)_selectedElement;
                XRibbonElement.SetHot(item, false);
                XRibbonElement.SetHot(item.HeaderElement, false);
                if (item.IsStretched)
                {
                    item.StretchElement.IsHot = false;
                    item.GetDropDownButtonElement().IsHot = false;
                }
            }
            else if (_selectedElement is XRibbonMenu)
            {
                var item = (XRibbonMenu)_selectedElement;
                XRibbonElement.SetHot(item.HeaderElement, false);
                if (item.IsStretched)
                    item.HotElement.IsHot = false;
            }
            else if (_selectedElement is XRibbonGallery)
            {
                var item = (XRibbonGallery)_selectedElement;
                XRibbonElement.SetHot(item.HeaderElement, false);
                if (item.IsStretched)
                    item.PreviewElement.IsHot = false;
            }
        }

        _selectedElement = null;
    }

    private void SelectFirstItem()
    {
        SelectedElement = NavigableElements[0];
        // Each keyboard selection stamps Pane.LastTimeSelect with the current UTC ticks.
        Pane.LastTimeSelect = DateTime.UtcNow.Ticks;
    }

    private void SelectLastItem()
    {
        SelectedElement = NavigableElements[NavigableElements.Count - 1];
        Pane.LastTimeSelect = DateTime.UtcNow.Ticks;
    }

    private void SelectNextItem()
    {
        // Moves forward and wraps to the first item after the last one. With no selection, or a
        // selection not in the list (IndexOf gives -1), it starts at index 0.
        var ind = 0;
        if (_selectedElement != null)
        {
            var tmp = NavigableElements.IndexOf(_selectedElement) + 1;
            if (tmp < NavigableElements.Count)
                ind = tmp;
        }
        SelectedElement = NavigableElements[ind];
        Pane.LastTimeSelect = DateTime.UtcNow.Ticks;
    }

    private void SelectPreviousItem()
    {
        // Moves backward and wraps to the last item. With no selection it starts at the last item,
        // and an unknown selection gives IndexOf -1 - 1 = -2, which also picks the last item.
        var ind = NavigableElements.Count - 1;
        if (_selectedElement != null)
        {
            var tmp = NavigableElements.IndexOf(_selectedElement) - 1;
            if (tmp >= 0)
                ind = tmp;
        }
        SelectedElement = NavigableElements[ind];
        Pane.LastTimeSelect = DateTime.UtcNow.Ticks;
    }

    /// <summary>
    /// True only when the selection is a DropDownButton whose own popup is open.
    /// </summary>
    private bool IsActiveItemOpened
    {
        get
        {
            if (_selectedElement is DropDownButton)
                return ((DropDownButton)_selectedElement).IsDroppedDown;
            return false;
        }
    }

    /// <summary>
    /// True only when the selection is a DropDownButton with an editor that currently has focus.
    /// </summary>
    private bool IsActiveItemFocused
    {
        get
        {
            if (_selectedElement is DropDownButton)
            {
                var item = (DropDownButton)_selectedElement;
                return item.HasEditor && item.EditorControl.Focused;
            }
            return false;
        }
    }

    //----------------------------------------------------------------------
    private class DropDownAccessibleView : AccessibleViewBase, ISupportUiaContainer, ISelectionProvider
    {
        private DropDownPane OwnerPane => (DropDownPane)Element;
        private IRibbonItem RibbonItem => ((XRibbonDropDownPane)OwnerPane)?.OwnerItem;

        protected override UiaItem AccessibleItem => RibbonAutomationContainer.FindItem(RibbonItem, this);
        private ISelectionProvider SelectionControl => (ISelectionProvider)OwnerPane.OwnerDropDown;

        protected override void BuildChildItems()
        {
            // Builds nothing when an item for this view already exists, when there is no element,
            // or when the ribbon item has no automation container.
            if (AccessibleItem != null || Element == null || RibbonAutomationContainer.FindContainer(RibbonItem) == null)
                return;

            var filterDropDown = OwnerPane.OwnerDropDown as FilterComboBox;
            if (filterDropDown != null && RibbonAutomationContainer.FindItem(RibbonItem, filterDropDown) != null)
            {
                // Under a filter combo box, the pane is exposed as a list named "Filter items".
                // Under a menu, it is exposed as a group attached to the menu's automation item.
                var list = new UiaList((UiaItemContainer)RibbonAutomationContainer.FindItem(RibbonItem, filterDropDown), Popup, Popup, this, this, "Filter items", this, this);
                list.Initialize();
                return;
            }

            var menu = OwnerPane.OwnerDropDown as XRibbonMenu;
            if (menu != null && RibbonAutomationContainer.FindItem(RibbonItem, menu.RibbonItem) != null)
            {
                var grp = new UiaGroup((UiaItemContainer)RibbonAutomationContainer.FindItem(RibbonItem, menu.RibbonItem), Popup, Popup, this, null, this, this);
                grp.Initialize();
            }
        }

        IEnumerable<UiaItem> ISupportUiaContainer.GetInnerItems(UiaItemContainer parent)
        {
            var items = new List<UiaItem>();

            // Buttons become list items under a filter combo box and menu items under a menu.
            // Nested menus become menu items keyed by their ribbon item. Other element types are
            // not exposed.
            foreach (XRibbonElement child in OwnerPane.ItemElements)
            {
                if (child is XRibbonButton button)
                {
                    if (OwnerPane.OwnerDropDown is FilterComboBox)
                        items.Add(new UiaListItem(parent, child, button, null, button, button, null, null, child));
                    else if (OwnerPane.OwnerDropDown is XRibbonMenu)
                        items.Add(new UiaMenuItem(parent, child, null, null, button, button, null, null, null, null, child));
                }
                else if (child is XRibbonMenu subMenu)
                {
                    items.Add(new UiaMenuItem(parent, child, null, null, subMenu, subMenu, null, null, null, null, subMenu.RibbonItem));
                }
            }

            return items;
        }

        /// <summary>
        /// Selection members forward to the owning drop-down, which is cast to ISelectionProvider.
        /// </summary>
        bool ISelectionProvider.CanSelectMultiple => SelectionControl.CanSelectMultiple;
        bool ISelectionProvider.IsSelectionRequired => SelectionControl.IsSelectionRequired;
        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            return SelectionControl.GetSelection();
        }
    }
}
