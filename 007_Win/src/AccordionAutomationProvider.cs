/*
 * Exposes a C1Accordion to UI Automation as a fragment root that also serves the Selection and
 * Scroll patterns. Attach subscribes to the owner's events and announces every page; the handlers
 * then turn owner events into UIA property, structure, selection and focus events until Detach
 * unsubscribes. Navigation, hit testing, focus and selection are answered by the per-page
 * AccordionPageProvider reached through each page's Element.PageLayout. Scroll state is reported
 * in percents and written back as the owner's negative ScrollPosition through GetScrollPt. _pages
 * holds a snapshot of the page collection that is refreshed after every collection change.
 */
using C1.Win.Accessibility;
using C1.Win.Accordion;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

/// <summary>
/// Root provider for one accordion control; per-page providers hang below it and are created
/// through EnsurePageLayout.
/// </summary>
internal class AccordionAutomationProvider : IRawElementProviderFragmentRoot, IRawElementProviderFragment, IRawElementProviderSimple, ISelectionProvider, IScrollProvider
{
    /// <summary>
    /// Control whose state is reported; most members test it for null before use.
    /// </summary>
    private C1Accordion _owner;

    /// <summary>
    /// Mirror of the owner's Enabled flag, kept only to supply the old value in IsEnabled change
    /// events.
    /// </summary>
    private bool _isEnabled;

    /// <summary>
    /// Set true when a page becomes active and false when the active page becomes null;
    /// IsSelectionRequired also reports false while there are no pages.
    /// </summary>
    private bool _isSelectionRequired;

    /// <summary>
    /// Guards Attach so the owner's events are never subscribed twice.
    /// </summary>
    private bool _isAttached;

    // The pages as they stood after the last collection change. Reset is raised once the
    // collection is already empty, so it detaches the pages listed here.
    private C1AccordionPage[] _pages = new C1AccordionPage[0];

    internal bool IsAttached
    {
        get => _isAttached;
        private set => _isAttached = value;
    }

    internal AccordionAutomationProvider(C1Accordion owner)
    {
        _owner = owner;
    }

    /// <summary>
    /// Order matters: handlers are subscribed and _pages is snapshotted before the children are
    /// announced, and IsAttached is set last, after all events have been raised.
    /// </summary>
    internal void Attach()
    {
        if (IsAttached)
        {
            return;
        }
        _isEnabled = _owner.Enabled;
        _owner.EnabledChanged += OnOwnerEnabledChanged;
        _owner.VisibleChanged += OnOwnerVisibleChanged;
        _owner.ExpandDirectionChanged += OnOwnerExpandDirectionChanged;
        _owner.ActivePageChanged += OnOwnerActivePageChanged;
        _owner.GotFocus += OnOwnerGotFocus;
        _owner.LostFocus += OnOwnerLostFocus;
        _owner.PagesResized += OnOwnerPagesResized;
        _owner.ControlBoundsChanged += OnOwnerBoundsChanged;
        _owner.Scrolled += OnOwnerScrolled;
        _owner.Pages.CollectionChanged += OnOwnerCollectionChanged;
        // The snapshot lets a later Reset detach the pages that existed at attach time, since
        // Reset arrives with the collection already empty.
        _pages = _owner.Pages.ToArray();
        for (int i = 0; i < _owner.Pages.Count; i++)
        {
            // The page layout provider is ensured before PageLayout is read, and its runtime id is
            // announced as a ChildAdded structure change.
            _owner.Pages[i].Element.EnsurePageLayout();
            AccordionPageProvider accessibleC1AccordionPage = _owner.Pages[i].Element.PageLayout;
            UiAutomationExt.RaiseUiaEvent(this, new StructureChangedEventArgs(StructureChangeType.ChildAdded, accessibleC1AccordionPage.GetRuntimeId()));
        }
        // Reports the control as coming onscreen once all of its children have been announced.
        UiAutomationExt.RaiseUiaEvent(this, new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsOffscreenProperty, true, false));
        IsAttached = true;
    }

    /// <summary>
    /// Removes the same ten handlers Attach added, then detaches each page provider and clears it,
    /// so a later Attach builds fresh ones through EnsurePageLayout. IsAttached is not tested here;
    /// removing handlers that are already gone is a no-op in C#.
    /// </summary>
    internal void Detach()
    {
        _owner.EnabledChanged -= OnOwnerEnabledChanged;
        _owner.VisibleChanged -= OnOwnerVisibleChanged;
        _owner.ExpandDirectionChanged -= OnOwnerExpandDirectionChanged;
        _owner.ActivePageChanged -= OnOwnerActivePageChanged;
        _owner.GotFocus -= OnOwnerGotFocus;
        _owner.LostFocus -= OnOwnerLostFocus;
        _owner.PagesResized -= OnOwnerPagesResized;
        _owner.ControlBoundsChanged -= OnOwnerBoundsChanged;
        _owner.Scrolled -= OnOwnerScrolled;
        _owner.Pages.CollectionChanged -= OnOwnerCollectionChanged;
        for (int i = 0; i < _owner.Pages.Count; i++)
        {
            // A page may have no provider yet, hence the null-conditional call.
            _owner.Pages[i].Element.PageLayout?.Detach();
            _owner.Pages[i].Element.PageLayout = null;
        }
        IsAttached = false;
    }

    /// <summary>
    /// The old page gets a removed-from-selection event. The new page is focused before its
    /// selected event is raised. A null new page clears the selection-required flag.
    /// </summary>
    private void OnOwnerActivePageChanged(object sender, ActivePageChangedEventArgs e)
    {
        if (e.OldActivePage != null)
        {
            UiAutomationExt.RaiseUiaEvent(e.OldActivePage.Element.PageLayout, SelectionItemPattern.ElementRemovedFromSelectionEvent, null);
        }
        if (e.NewActivePage != null)
        {
            _isSelectionRequired = true;
            e.NewActivePage.Element.PageLayout.SetFocus();
            UiAutomationExt.RaiseUiaEvent(e.NewActivePage.Element.PageLayout, SelectionItemPattern.ElementSelectedEvent, null);
        }
        else
        {
            _isSelectionRequired = false;
        }
    }

    /// <summary>
    /// _isEnabled is flipped here rather than read from the owner. The old and new values raised
    /// are correct because Attach starts the field in step with the owner's Enabled state.
    /// </summary>
    private void OnOwnerEnabledChanged(object sender, EventArgs e)
    {
        UiAutomationExt.RaiseUiaEvent(this, new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsEnabledProperty, _isEnabled, !_isEnabled));
        _isEnabled = !_isEnabled;
    }

    private void OnOwnerVisibleChanged(object sender, EventArgs e)
    {
        // A hidden control counts as offscreen, so the new value is the inverse of the new
        // visibility and the old value is the visibility itself.
        bool visible = (sender as C1Accordion).Visible;
        UiAutomationExt.RaiseUiaEvent(this, new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsOffscreenProperty, visible, !visible));
    }

    /// <summary>
    /// Gaining and losing focus raise the same event from the root; GetFocus then yields the active
    /// page only while the owner is focused.
    /// </summary>
    private void OnOwnerLostFocus(object sender, EventArgs e)
    {
        UiAutomationExt.RaiseUiaEvent(this, AutomationElementIdentifiers.AutomationFocusChangedEvent, null);
    }

    private void OnOwnerGotFocus(object sender, EventArgs e)
    {
        UiAutomationExt.RaiseUiaEvent(this, AutomationElementIdentifiers.AutomationFocusChangedEvent, null);
    }

    /// <summary>
    /// An Orientation change event is raised only when the orientation axis actually changed. Both
    /// refresh passes run on every direction change, because page positions move either way.
    /// </summary>
    private void OnOwnerExpandDirectionChanged(object sender, ExpandDirectionChangedEventArgs e)
    {
        if (e.OrientationChanged)
        {
            UiAutomationExt.RaiseUiaEvent(this, new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.OrientationProperty, ConvertToOrientationType(e.OldOrientation), ConvertToOrientationType(e.NewOrientation)));
        }
        (from p in _owner.Pages
         select p).ToList().ForEach(delegate (C1AccordionPage p)
         {
             // All pages get their offscreen state refreshed first; the bounding rectangles are
             // refreshed in a second pass.
             p.Element.PageLayout.UpdateOffscreenState(true);
         });
        (from p in _owner.Pages
         select p).ToList().ForEach(delegate (C1AccordionPage p)
         {
             p.Element.PageLayout.UpdateBoundingRectangle(true);
         });
    }

    /// <summary>
    /// Scrolling shifts every page relative to the viewport, so each page's offscreen state and
    /// then its bounds are refreshed.
    /// </summary>
    private void OnOwnerScrolled(object sender, EventArgs e)
    {
        (from p in _owner.Pages
         select p).ToList().ForEach(delegate (C1AccordionPage p)
         {
             p.Element.PageLayout.UpdateOffscreenState(true);
         });
        (from p in _owner.Pages
         select p).ToList().ForEach(delegate (C1AccordionPage p)
         {
             p.Element.PageLayout.UpdateBoundingRectangle(true);
         });
    }

    /// <summary>
    /// The owner's old and new bounds are converted to UIA double arrays for the BoundingRectangle
    /// change event.
    /// </summary>
    private void OnOwnerBoundsChanged(object sender, RectangleChangedEventArgs e)
    {
        UiAutomationExt.RaiseUiaEvent(this, new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.BoundingRectangleProperty, UiAutomationExt.ToDouble(e.OldBounds), UiAutomationExt.ToDouble(e.NewBounds)));
    }

    /// <summary>
    /// A page resize refreshes every page the same way as scrolling does: offscreen state first,
    /// then bounds.
    /// </summary>
    private void OnOwnerPagesResized(object sender, EventArgs e)
    {
        (from p in _owner.Pages
         select p).ToList().ForEach(delegate (C1AccordionPage p)
         {
             p.Element.PageLayout.UpdateOffscreenState(true);
         });
        (from p in _owner.Pages
         select p).ToList().ForEach(delegate (C1AccordionPage p)
         {
             p.Element.PageLayout.UpdateBoundingRectangle(true);
         });
    }

    /// <summary>
    /// Dispatches on the kind of collection change. Whatever the action, _pages is re-snapshotted
    /// at the end, so the next Reset sees the pages that were current.
    /// </summary>
    private void OnOwnerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    onOwnerCollectionChanged(e);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null)
                {
                    onOwnerCollectionRemoved(e);
                }
                break;
            case NotifyCollectionChangedAction.Move:
                // A moved page keeps its providers, so it is reported as ChildrenInvalidated
                // rather than as removed and re-added.
                if (e.NewItems != null)
                {
                    foreach (C1AccordionPage newItem in e.NewItems)
                    {
                        AccordionPageProvider accessibleC1AccordionPage = newItem.Element.PageLayout;
                        UiAutomationExt.RaiseUiaEvent(this, new StructureChangedEventArgs(StructureChangeType.ChildrenInvalidated, accessibleC1AccordionPage.GetRuntimeId()));
                    }
                }
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.OldItems != null && e.NewItems != null)
                {
                    // The old items are detached before the new ones get providers and are
                    // announced.
                    onOwnerCollectionRemoved(e);
                    onOwnerCollectionChanged(e, e.NewStartingIndex);
                }
                break;
            // The collection is already empty here, so the loop runs over the pages it held before,
            // and each one is announced as removed before its providers are detached.
            case NotifyCollectionChangedAction.Reset:
                {
                    foreach (C1AccordionPage page in _pages)
                    {
                        AccordionPage child = page.Element;
                        UiAutomationExt.RaiseUiaEvent(this, new StructureChangedEventArgs(StructureChangeType.ChildRemoved, child.PageLayout.GetRuntimeId()));
                        child.PageLayout.Detach();
                        page.AutomationProvider.Unsubscribe();
                    }
                    break;
                }
        }
        _pages = _owner.Pages.ToArray();
    }

    /// <summary>
    /// For each removed page, its layout provider is detached and its page automation provider is
    /// unsubscribed.
    /// </summary>
    private void onOwnerCollectionRemoved(NotifyCollectionChangedEventArgs e)
    {
        foreach (C1AccordionPage oldItem in e.OldItems)
        {
            oldItem.Element.PageLayout.Detach();
            oldItem.AutomationProvider.Unsubscribe();
        }
    }

    /// <summary>
    /// For each added page, both its layout provider and its page automation provider are created
    /// before its runtime id is announced as ChildAdded.
    /// </summary>
    private void onOwnerCollectionChanged(NotifyCollectionChangedEventArgs e, int index = -1)
    {
        foreach (C1AccordionPage newItem in e.NewItems)
        {
            AccordionPage child = newItem.Element;
            child.EnsurePageLayout();
            newItem.EnsureAutomationProvider();
            AccordionPageProvider accessibleC1AccordionPage = child.PageLayout;
            UiAutomationExt.RaiseUiaEvent(this, new StructureChangedEventArgs(StructureChangeType.ChildAdded, accessibleC1AccordionPage.GetRuntimeId()));
        }
    }

    /// <summary>
    /// This object serves both the Scroll and the Selection pattern; any other pattern id returns
    /// null.
    /// </summary>
    public object GetPatternProvider(int patternId)
    {
        if (patternId == ScrollPatternIdentifiers.Pattern.Id || patternId == SelectionPatternIdentifiers.Pattern.Id)
        {
            return this;
        }
        return null;
    }

    /// <summary>
    /// The host provider is taken from the control's window handle. Null is returned once the owner
    /// is disposed, because reading Handle on a disposed control throws.
    /// </summary>
    public IRawElementProviderSimple HostRawElementProvider
    {
        get
        {
            if (_owner == null || _owner.IsDisposed)
            {
                return null;
            }
            return AutomationInteropProvider.HostProviderFromHandle(_owner.Handle);
        }
    }

    public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;

    /// <summary>
    /// Name falls back to "Accordion" when there is no owner or AccessibleName is empty. The
    /// control type is reported as Tab. IsOffscreen is true when the owner is missing or hidden.
    /// Any unhandled property returns null.
    /// </summary>
    public object GetPropertyValue(int propertyId)
    {
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
        {
            if (_owner == null)
            {
                return "Accordion";
            }
            string accessibleName = _owner.AccessibleName;
            if (string.IsNullOrEmpty(accessibleName))
            {
                return "Accordion";
            }
            return accessibleName;
        }
        if (propertyId == AutomationElementIdentifiers.BoundingRectangleProperty.Id)
        {
            return BoundingRectangle;
        }
        if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
        {
            return _owner?.GetType().ToString() ?? string.Empty;
        }
        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
        {
            return ControlType.Tab.Id;
        }
        if (propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
        {
            return _owner != null && _owner.CanFocus;
        }
        if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
        {
            return _owner != null && _owner.Enabled;
        }
        if (propertyId == AutomationElementIdentifiers.OrientationProperty.Id)
        {
            if (_owner == null)
            {
                return OrientationType.None;
            }
            return ConvertToOrientationType(_owner.Orientation);
        }
        if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
        {
            return _owner == null || !_owner.Visible;
        }
        return null;
    }

    /// <summary>
    /// Bounds is relative to the parent, so the parent maps it to screen coordinates. Example:
    /// Bounds (10, 20, 200, 300) in a parent whose client origin is at screen (100, 100) gives
    /// (110, 120, 200, 300). A control without a parent keeps Bounds unchanged.
    /// </summary>
    public Rect BoundingRectangle
    {
        get
        {
            if (_owner == null)
            {
                return Rect.Empty;
            }
            Rectangle rectangle = _owner.Bounds;
            if (_owner.Parent != null)
            {
                rectangle = _owner.Parent.RectangleToScreen(rectangle);
            }
            return UiAutomationExt.ToRect(rectangle);
        }
    }

    public IRawElementProviderFragmentRoot FragmentRoot => this;

    /// <summary>
    /// Returns the active page's provider, and only while the owner has focus and some page is
    /// active.
    /// </summary>
    public IRawElementProviderFragment GetFocus()
    {
        if (_owner == null || !_owner.Focused || _owner.ActivePage == null)
        {
            return null;
        }
        return _owner.ActivePage.Element.PageLayout;
    }

    public int[] GetRuntimeId()
    {
        return null;
    }

    /// <summary>
    /// The root answers only FirstChild and LastChild; these are the first and last enabled pages,
    /// so disabled pages at either end are skipped. Every other direction returns null.
    /// </summary>
    public IRawElementProviderFragment Navigate(NavigateDirection direction)
    {
        switch (direction)
        {
            case NavigateDirection.FirstChild:
                return GetFirstChild();
            case NavigateDirection.LastChild:
                return GetLastChild();
            default:
                return null;
        }
    }

    /// <summary>
    /// Lists the provider of every page, disabled ones included, in collection order.
    /// </summary>
    public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
    {
        ObservableCollection<C1AccordionPage> pages = _owner?.Pages;
        if (pages == null)
        {
            return null;
        }
        IRawElementProviderFragment[] array = new IRawElementProviderFragment[pages.Count];
        for (int i = 0; i < pages.Count; i++)
        {
            array[i] = _owner.Pages[i].Element.PageLayout;
        }
        return array;
    }

    public void SetFocus()
    {
        _owner.Focus();
    }

    /// <summary>
    /// Pages are hit-tested in collection order, and pages without a provider are skipped. The
    /// first page whose rectangle contains the point asks for a deeper element and falls back to
    /// itself. A point on no page returns null, not the root.
    /// </summary>
    public IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
    {
        ObservableCollection<C1AccordionPage> pages = _owner?.Pages;
        if (pages == null)
        {
            return null;
        }
        for (int i = 0; i < pages.Count; i++)
        {
            C1AccordionPage page = pages[i];
            AccordionPageProvider accessibleC1AccordionPage = page.Element.PageLayout;
            if (accessibleC1AccordionPage == null)
            {
                continue;
            }
            bool flag = accessibleC1AccordionPage.BoundingRectangle.Contains(x, y);
            if (flag)
            {
                IRawElementProviderFragment rawElementProviderFragment = accessibleC1AccordionPage.ElementProviderFromPoint(x, y);
                if (rawElementProviderFragment != null)
                {
                    return rawElementProviderFragment;
                }
                return accessibleC1AccordionPage;
            }
        }
        return null;
    }

    /// <summary>
    /// At most one page, the active page, is selected at a time.
    /// </summary>
    public bool CanSelectMultiple => false;

    public bool IsSelectionRequired
    {
        get
        {
            if (_owner == null || _owner.Pages.Count == 0)
            {
                return false;
            }
            return _isSelectionRequired;
        }
    }

    /// <summary>
    /// The selection holds only the active page, or is null when no page is active.
    /// </summary>
    public IRawElementProviderSimple[] GetSelection()
    {
        if (_owner == null || _owner.ActivePage == null)
        {
            return null;
        }
        List<IRawElementProviderSimple> list = new List<IRawElementProviderSimple>();
        list.Add(_owner.ActivePage.Element.PageLayout);
        return list.ToArray();
    }

    /// <summary>
    /// The scroll axis follows orientation, so while the control is enabled exactly one axis
    /// reports as scrollable.
    /// </summary>
    public bool HorizontallyScrollable
    {
        get
        {
            if (_owner.Enabled)
            {
                C1Accordion owner = _owner;
                bool result;
                if (owner == null)
                {
                    result = false;
                }
                else
                {
                    Orientation orientation = owner.Orientation;
                    result = orientation == Orientation.Horizontal;
                }
                return result;
            }
            return false;
        }
    }

    public double HorizontalScrollPercent
    {
        get
        {
            // ScrollPosition is stored as a negative offset, which is why Abs is applied. Example:
            // content 1000 wide, viewport 400, X = -300 gives 300 / 600 * 100 = 50. Content that
            // fits the viewport leaves no range to scroll and reads as 0 percent.
            if (_owner != null && HorizontallyScrollable)
            {
                double scrollRange = _owner.ScrollSize.Width - _owner.ScrollableRectangle.Width;
                return scrollRange == 0 ? 0.0 : Math.Abs((double)_owner.ScrollPosition.X / scrollRange * 100.0);
            }
            // A value of -1 is the UIA NoScroll value for an axis that cannot scroll.
            return -1.0;
        }
    }

    /// <summary>
    /// The view size is the viewport as a percent of the content. Example: a 400 wide viewport over
    /// content 1000 wide gives 40. An axis that cannot scroll reports 100.
    /// </summary>
    public double HorizontalViewSize
    {
        get
        {
            if (_owner != null && HorizontallyScrollable)
            {
                return (double)_owner.ScrollableRectangle.Width / (double)_owner.ScrollSize.Width * 100.0;
            }
            return 100.0;
        }
    }

    public bool VerticallyScrollable
    {
        get
        {
            if (_owner.Enabled)
            {
                C1Accordion owner = _owner;
                bool result;
                if (owner == null)
                {
                    result = false;
                }
                else
                {
                    Orientation orientation = owner.Orientation;
                    result = orientation == Orientation.Vertical;
                }
                return result;
            }
            return false;
        }
    }

    /// <summary>
    /// This is the vertical twin of HorizontalScrollPercent, based on heights and ScrollPosition.Y.
    /// </summary>
    public double VerticalScrollPercent
    {
        get
        {
            if (_owner != null && VerticallyScrollable)
            {
                double scrollRange = _owner.ScrollSize.Height - _owner.ScrollableRectangle.Height;
                return scrollRange == 0 ? 0.0 : Math.Abs((double)_owner.ScrollPosition.Y / scrollRange * 100.0);
            }
            return -1.0;
        }
    }

    /// <summary>
    /// This is the vertical twin of HorizontalViewSize: viewport height over content height, times
    /// 100.
    /// </summary>
    public double VerticalViewSize
    {
        get
        {
            if (_owner != null && VerticallyScrollable)
            {
                return (double)_owner.ScrollableRectangle.Height / (double)_owner.ScrollSize.Height * 100.0;
            }
            return 100.0;
        }
    }

    /// <summary>
    /// Only one axis moves: vertical is checked first, and the other axis keeps percent 0, which
    /// GetScrollPt turns into offset 0. The new percent is clamped to 0..100 before it is applied.
    /// </summary>
    public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
    {
        if (_owner == null)
        {
            return;
        }
        double horizontalPercent = 0.0;
        double verticalPercent = 0.0;
        if (VerticallyScrollable)
        {
            // The scroll steps are pixel sizes, so each is turned into a percent of the scroll
            // range. Example: a 10 pixel step over a 400 pixel range adds 2.5 percent. Content that
            // fits the viewport has no range: any step then reaches the only position, 0.
            double percentPerPixel = 100.0 / (_owner.ScrollSize.Height - _owner.ScrollableRectangle.Height);
            switch (verticalAmount)
            {
                case ScrollAmount.SmallIncrement:
                    verticalPercent = Math.Min(VerticalScrollPercent + (double)AccordionResources.SmallScrollStep.Height * percentPerPixel, 100.0);
                    break;
                case ScrollAmount.SmallDecrement:
                    verticalPercent = Math.Max(VerticalScrollPercent - (double)AccordionResources.SmallScrollStep.Height * percentPerPixel, 0.0);
                    break;
                case ScrollAmount.LargeIncrement:
                    verticalPercent = Math.Min(VerticalScrollPercent + (double)AccordionResources.LargeScrollStep.Height * percentPerPixel, 100.0);
                    break;
                case ScrollAmount.LargeDecrement:
                    verticalPercent = Math.Max(VerticalScrollPercent - (double)AccordionResources.LargeScrollStep.Height * percentPerPixel, 0.0);
                    break;
            }
        }
        else if (HorizontallyScrollable)
        {
            double percentPerPixel = 100.0 / (_owner.ScrollSize.Width - _owner.ScrollableRectangle.Width);
            switch (horizontalAmount)
            {
                case ScrollAmount.SmallIncrement:
                    horizontalPercent = Math.Min(HorizontalScrollPercent + (double)AccordionResources.SmallScrollStep.Width * percentPerPixel, 100.0);
                    break;
                case ScrollAmount.SmallDecrement:
                    horizontalPercent = Math.Max(HorizontalScrollPercent - (double)AccordionResources.SmallScrollStep.Width * percentPerPixel, 0.0);
                    break;
                case ScrollAmount.LargeIncrement:
                    horizontalPercent = Math.Min(HorizontalScrollPercent + (double)AccordionResources.LargeScrollStep.Width * percentPerPixel, 100.0);
                    break;
                case ScrollAmount.LargeDecrement:
                    horizontalPercent = Math.Max(HorizontalScrollPercent - (double)AccordionResources.LargeScrollStep.Width * percentPerPixel, 0.0);
                    break;
            }
        }
        // Example: a vertical percent of 50 over a 600 pixel range sets ScrollPosition.Y to -300.
        _owner.ScrollPosition = GetScrollPt(horizontalPercent, verticalPercent);
    }

    /// <summary>
    /// Any axis that cannot scroll is forced to 0. Values outside 0..100 are clamped later in
    /// GetScrollPt.
    /// </summary>
    public void SetScrollPercent(double horizontalPercent, double verticalPercent)
    {
        if (_owner == null)
        {
            return;
        }
        if (!VerticallyScrollable)
        {
            verticalPercent = 0.0;
        }
        if (!HorizontallyScrollable)
        {
            horizontalPercent = 0.0;
        }
        _owner.ScrollPosition = GetScrollPt(horizontalPercent, verticalPercent);
    }

    /// <summary>
    /// Asks the owner to scroll the page's element into view; a null page is ignored.
    /// </summary>
    public void ScrollPageIntoView(C1AccordionPage page)
    {
        if (page != null)
        {
            _owner.ScrollIntoView(page.Element);
        }
    }

    /// <summary>
    /// A negative index from the owner means there is no enabled page, and null is returned.
    /// </summary>
    internal IRawElementProviderFragment GetFirstChild()
    {
        if (_owner != null)
        {
            int pageIndex = _owner.GetFirstEnabledPageIndex();
            if (pageIndex >= 0)
            {
                return _owner.Pages[pageIndex].Element.PageLayout;
            }
        }
        return null;
    }

    internal IRawElementProviderFragment GetLastChild()
    {
        if (_owner != null)
        {
            int pageIndex = _owner.GetLastEnabledPageIndex();
            if (pageIndex >= 0)
            {
                return _owner.Pages[pageIndex].Element.PageLayout;
            }
        }
        return null;
    }

    /// <summary>
    /// Any orientation other than Vertical maps to Horizontal.
    /// </summary>
    private OrientationType ConvertToOrientationType(Orientation orientation)
    {
        if (orientation == Orientation.Vertical)
        {
            return OrientationType.Vertical;
        }
        return OrientationType.Horizontal;
    }

    /// <summary>
    /// Clamps both percents to 0..100, scales them by the scroll range, truncates, and negates,
    /// because ScrollPosition stores offsets as negative values. Example: with a 600 pixel range,
    /// 50 percent gives 300 and then -300, while 33.3 percent gives 199.8, truncated to 199, then
    /// -199.
    /// </summary>
    private System.Drawing.Point GetScrollPt(double horzPercent, double vertPercent)
    {
        double width = _owner.ScrollSize.Width - _owner.ScrollableRectangle.Width;
        double height = _owner.ScrollSize.Height - _owner.ScrollableRectangle.Height;
        if (horzPercent < 0.0)
        {
            horzPercent = 0.0;
        }
        if (vertPercent < 0.0)
        {
            vertPercent = 0.0;
        }
        if (horzPercent > 100.0)
        {
            horzPercent = 100.0;
        }
        if (vertPercent > 100.0)
        {
            vertPercent = 100.0;
        }
        double scaledX = width * horzPercent;
        double scaledY = height * vertPercent;
        int x = -(int)(scaledX / 100.0);
        int y = -(int)(scaledY / 100.0);
        return new System.Drawing.Point(x, y);
    }
}
