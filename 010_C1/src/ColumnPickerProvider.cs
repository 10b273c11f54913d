/*
 * Exposes a column picker view to UI Automation as a tree-typed fragment root that can be scrolled
 * vertically. Attach subscribes to the view's bounds, enabled, focus and scroll events and
 * connects the search box provider, either at once or when it is later created. It also builds one
 * check-item provider per entry in the view's item map and announces each as an added child.
 * Detach removes those subscriptions and clears the children. The navigation helpers map picker
 * rows, through their ParentRow and Rows, to the matching child providers, and the scroll members
 * read and write the view's vertical scroll bar.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Accessibility;

/// <summary>
/// Its children are the search box provider, when one exists, followed by the item providers; the
/// search box comes first in both Navigate and GetEmbeddedFragmentRoots.
/// </summary>
internal class ColumnPickerProvider : IRawElementProviderFragmentRoot, IScrollProvider
{
    /// <summary>
    /// Parent fragment that Navigate(Parent) returns; while it is null, BoundingRectangle is empty.
    /// </summary>
    private IRawElementProviderFragment underlyingRowGroup;
    private bool enabled;
    /// <summary>
    /// Null until the search box's automation object exists; hit-testing, focus lookup and
    /// navigation skip the search box while this is null.
    /// </summary>
    private SearchBoxProvider? searchBoxProvider;
    /// <summary>
    /// One provider per ItemMap entry, in map order, filled by Attach and cleared by Detach; this
    /// list order decides first child, last child and sibling order.
    /// </summary>
    private List<CheckItemAutomationProvider> children;

    /// <summary>
    /// Guards Attach against subscribing twice; it is set only after all handlers and children are
    /// in place, and Detach resets it.
    /// </summary>
    internal bool IsSubscribed { get; private set; }
    internal ColumnPickerView Owner { get; private set; }

    public Rect BoundingRectangle
    {
        get
        {
            if (underlyingRowGroup is null)
            {
                return Rect.Empty;
            }
            // Maps the view's bounds to screen coordinates through its parent; a view without a
            // parent reports its client-relative Bounds unchanged.
            return (Owner.Parent?.RectangleToScreen(Owner.Bounds) ?? Owner.Bounds).ToRect();
        }
    }

    public IRawElementProviderFragmentRoot FragmentRoot => this;

    public ProviderOptions ProviderOptions
    {
        get
        {
            return ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;
        }
    }

    public IRawElementProviderSimple? HostRawElementProvider
    {
        get
        {
            if (Owner.IsDisposed)
            {
                return null;
            }
            // A disposed view yields null rather than having its window handle read.
            return AutomationInteropProvider.HostProviderFromHandle(Owner.Handle);
        }
    }

    /// <summary>
    /// Only stores references; nothing is subscribed and no children exist until Attach.
    /// </summary>
    internal ColumnPickerProvider(ColumnPickerView owner, IRawElementProviderFragment parent)
    {
        Owner = owner;
        underlyingRowGroup = parent;
        children = new List<CheckItemAutomationProvider>();
    }

    internal void Attach()
    {
        if (IsSubscribed)
        {
            return;
        }

        // Seeds the flag that OnEnabledChanged uses to report old and new values.
        enabled = Owner.Enabled;
        Owner.BoundsChangedEvent += OnBoundsChanged;
        Owner.EnabledChanged += OnEnabledChanged;
        Owner.LostFocus += OnLostFocus;
        Owner.GotFocus += OnGotFocus;
        Owner.ScrollPositionChanged += OnScrollPositionChanged;

        // The search box provider may not exist yet. If it does, it is parented now; otherwise the
        // handler waits for AutomationObjectCreated and parents it then.
        if (Owner.SearchBox is not null)
        {
            var searchBox = Owner.SearchBox.SearchBox;
            this.searchBoxProvider = searchBox.automation;
            if (this.searchBoxProvider is not null)
            {
                SetSearchBoxProvider(this.searchBoxProvider);
            }
            else
            {
                searchBox.AutomationObjectCreated += OnAutomationObjectCreated;
            }
        }

        // Indexes start at 1 and follow ItemMap enumeration order, so three entries get 1, 2 and
        // 3.
        int index = 1;
        foreach (var item in Owner.ItemMap)
        {
            var itemProvider = new CheckItemAutomationProvider(item.Value, this, index++);
            children.Add(itemProvider);
            // Each new child is announced first as a structure change and then by its name.
            this.RaiseUiaEvent(new StructureChangedEventArgs(StructureChangeType.ChildAdded, itemProvider.GetRuntimeId()));
            this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.NameProperty, null, Owner.GetItemText(item.Value)));
        }

        // Reports the root as having moved from offscreen to onscreen once its children exist.
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsOffscreenProperty, true, false));

        IsSubscribed = true;
    }

    private void OnAutomationObjectCreated(object? sender, System.EventArgs e)
    {
        // Unsubscribes before parenting so the provider is set up once, even if the event is
        // raised again.
        var searchBox = (ColumnPickerSearchBox)sender!;
        searchBox.AutomationObjectCreated -= OnAutomationObjectCreated;
        SetSearchBoxProvider(searchBox.automation!);
    }

    private void SetSearchBoxProvider(SearchBoxProvider provider)
    {
        this.searchBoxProvider = provider;
        // Once the parent is set, the search box provider's FragmentRoot and BoundingRectangle
        // stop being null and empty.
        this.searchBoxProvider.SetParent(this);
        this.RaiseUiaEvent(new StructureChangedEventArgs(StructureChangeType.ChildAdded, this.searchBoxProvider.GetRuntimeId()));
    }

    private void OnScrollPositionChanged(object? sender, System.EventArgs e)
    {
        // After a scroll, each item re-evaluates its own offscreen state.
        children.ForEach(x => x.UpdateOffscreen());
    }

    private void OnBoundsChanged(object sender, C1.Win.Util.BoundsChangedEventArgs e)
    {
        // The old value comes from the event; the new value is computed in screen coordinates the
        // same way BoundingRectangle computes it.
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.BoundingRectangleProperty, e.OldValue.ToDouble(), (Owner.Parent?.RectangleToScreen(Owner.Bounds) ?? Owner.Bounds).ToDouble()));
    }

    private void OnGotFocus(object? sender, System.EventArgs? e)
    {
        // Focus gain and focus loss both raise the same focus-changed event, with no arguments.
        this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent, null);
    }

    private void OnLostFocus(object? sender, System.EventArgs? e)
    {
        this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent, null);
    }

    private void OnEnabledChanged(object? sender, System.EventArgs? e)
    {
        // The old and new values come from a local flag that flips on every event; it is read from
        // Owner.Enabled at Attach, so it stays correct only if every later change raises this
        // event.
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsEnabledProperty, this.enabled, !enabled));
        enabled = !enabled;
    }

    internal void Detach()
    {
        // Removes the same five view subscriptions that Attach adds.
        Owner.BoundsChangedEvent -= OnBoundsChanged;
        Owner.EnabledChanged -= OnEnabledChanged;
        Owner.LostFocus -= OnLostFocus;
        Owner.GotFocus -= OnGotFocus;
        Owner.ScrollPositionChanged -= OnScrollPositionChanged;

        if (Owner.SearchBox is not null)
        {
            // The search box provider is detached and the box's reference to it is cleared, so the
            // next Attach finds none and waits for AutomationObjectCreated.
            Owner.SearchBox.SearchBox.automation?.Detach();
            Owner.SearchBox.SearchBox.automation = null;
        }

        // Item providers are detached and dropped from children, so a later Attach builds a fresh set.
        children.ForEach(x => x.Detach());
        children.Clear();

        IsSubscribed = false;
    }

    # region Navigation

    /// <summary>
    /// Covers only the item providers; the search box is not included here.
    /// </summary>
    internal IRawElementProviderFragment? GetFirstChild()
    {
        return children.FirstOrDefault();
    }

    internal IRawElementProviderFragment? GetLastChild()
    {
        return children.LastOrDefault();
    }

    /// <summary>
    /// Top-level rows (no ParentRow) belong to this root. A nested row maps to the provider whose
    /// Element is its parent row, or to null if no provider matches.
    /// </summary>
    internal IRawElementProviderFragment? GetParentProvider(PickerRow row)
    {
        var childNode = row;
        if (childNode.ParentRow is not null)
        {
            return children.FirstOrDefault(x => x.Element == childNode.ParentRow);
        }
        return this;
    }

    /// <summary>
    /// Looks up the provider whose Element is the row's first nested row.
    /// </summary>
    internal IRawElementProviderFragment? GetFirstChildProvider(PickerRow parentNode)
    {
        return children.FirstOrDefault(x => x.Element == parentNode.Rows.FirstOrDefault());
    }

    /// <summary>
    /// Same lookup as GetFirstChildProvider, using the row's last nested row.
    /// </summary>
    internal IRawElementProviderFragment? GetLastChildProvider(PickerRow parentNode)
    {
        return children.FirstOrDefault(x => x.Element == parentNode.Rows.LastOrDefault());
    }

    /// <summary>
    /// For a top-level row, the siblings are the level-0 providers in list order, and the one after
    /// currentNode is returned. For a nested row, the next row in ParentRow.Rows is found and then
    /// mapped to its provider. For example, with level-0 items A, B and C, B gives C and C gives
    /// null.
    /// </summary>
    internal IRawElementProviderFragment? GetNextSiblingProvider(PickerRow currentNode)
    {
        return currentNode.ParentRow is null
                                     ? children.Where(x => x.Element.Level == 0)
                                         .SkipWhile(y => y.Element != currentNode)
                                         .Skip(1)
                                         .FirstOrDefault()
                                     : children.FirstOrDefault(x =>
                                         x.Element == currentNode.ParentRow.Rows.SkipWhile(y => y != currentNode).Skip(1)
                                             .FirstOrDefault());
    }

    #endregion

    # region IRawElementProviderFragmentRoot

    /// <summary>
    /// Hit-tests the search box first, then the items in list order; the first item whose screen
    /// rectangle contains the point wins, and null means nothing was hit.
    /// </summary>
    public IRawElementProviderFragment? ElementProviderFromPoint(double x, double y)
    {
        if (searchBoxProvider is not null && searchBoxProvider.BoundingRectangle.Contains(x, y))
        {
            return searchBoxProvider;
        }
        return children.FirstOrDefault(z => z.BoundingRectangle.Contains(x, y));
    }

    /// <summary>
    /// The search box is listed before the items when it exists.
    /// </summary>
    public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
    {
        if (searchBoxProvider is not null)
        {
            var roots = new List<IRawElementProviderSimple> { searchBoxProvider };
            roots.AddRange(children);
            return roots.ToArray();
        }
        return children.ToArray();
    }

    /// <summary>
    /// Search box focus takes precedence; otherwise the result is the first item reporting
    /// HasFocus, or null.
    /// </summary>
    public IRawElementProviderFragment? GetFocus()
    {
        if (searchBoxProvider is not null && searchBoxProvider.IsFocused)
        {
            return searchBoxProvider;
        }
        return children.FirstOrDefault(x => x.HasFocus);
    }

    # endregion

    # region IRawElementProviderSimple

    /// <summary>
    /// Only the scroll pattern is supported, and this object implements it.
    /// </summary>
    public object? GetPatternProvider(int patternId)
    {
        if (patternId == ScrollPatternIdentifiers.Pattern.Id)
        {
            return this;
        }
        return null;
    }

    public object? GetPropertyValue(int propertyId)
    {
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
        {
            //Name for narrator.
            return "ColumnPicker";
        }
        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
        {
            //Type of control.
            return ControlType.Tree.Id;
        }
        if (propertyId == AutomationElementIdentifiers.BoundingRectangleProperty.Id)
        {
            return BoundingRectangle;
        }
        if (propertyId == AutomationElementIdentifiers.ClickablePointProperty.Id)
        {
            return System.Drawing.Point.Empty;
        }
        if (propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
        {
            //This element contains data that is presented to the user.
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
        {
            return true;
        }
        return null;
    }

    public int[]? GetRuntimeId()
    {
        return null;
    }

    public IRawElementProviderFragment? Navigate(NavigateDirection direction)
    {
        switch (direction)
        {
            // The parent of the current element.
            case NavigateDirection.Parent:
                return underlyingRowGroup;

            // The first child of the current element.
            case NavigateDirection.FirstChild:
                // Returns the search box when present; otherwise the first item, or null when
                // there are no items.
                return (IRawElementProviderFragment)searchBoxProvider ?? children?.FirstOrDefault();

            // The last child of the current element.
            case NavigateDirection.LastChild:
                // The last child is always an item provider or null, so the search box is
                // reachable only through FirstChild.
                return children?.LastOrDefault();
            default:
                return null;
        }
    }

    public void SetFocus()
    {
        Owner.Focus();
    }

    # endregion

    # region IScrollProvider

    /// <summary>
    /// Only the vertical amount is acted on; the horizontal amount is ignored, and NoAmount falls
    /// through to the default case.
    /// </summary>
    public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
    {
        switch (verticalAmount)
        {
            case ScrollAmount.SmallIncrement:
                // Value is kept within Minimum..Maximum, since a ScrollBar throws if set outside
                // that range.
                Owner.ScrollPanel.ScrollBarVertical.Value = System.Math.Min(Owner.ScrollPanel.ScrollBarVertical.Value + Owner.ScrollPanel.ScrollBarVertical.SmallChange, Owner.ScrollPanel.ScrollBarVertical.Maximum);
                break;
            case ScrollAmount.SmallDecrement:
                // Decrements are clamped at Minimum in the same way increments are clamped at
                // Maximum.
                Owner.ScrollPanel.ScrollBarVertical.Value = System.Math.Max(Owner.ScrollPanel.ScrollBarVertical.Value - Owner.ScrollPanel.ScrollBarVertical.SmallChange, Owner.ScrollPanel.ScrollBarVertical.Minimum);
                break;
            case ScrollAmount.LargeIncrement:
                Owner.ScrollPanel.ScrollBarVertical.Value = System.Math.Min(Owner.ScrollPanel.ScrollBarVertical.Value + Owner.ScrollPanel.ScrollBarVertical.LargeChange, Owner.ScrollPanel.ScrollBarVertical.Maximum);
                break;
            case ScrollAmount.LargeDecrement:
                Owner.ScrollPanel.ScrollBarVertical.Value = System.Math.Max(Owner.ScrollPanel.ScrollBarVertical.Value - Owner.ScrollPanel.ScrollBarVertical.LargeChange, Owner.ScrollPanel.ScrollBarVertical.Minimum);
                break;
            default:
                break;
        }
    }

    public void SetScrollPercent(double horizontalPercent, double verticalPercent)
    {
        // Only the vertical percent is forwarded, and the view converts it to a position.
        Owner.SetScrollPercent(verticalPercent);
    }

    /// <summary>
    /// A value of -1 is the UI Automation convention for no horizontal scrolling.
    /// </summary>
    public double HorizontalScrollPercent => -1;

    public double VerticalScrollPercent
    {
        get
        {
            // Reports Value as a share of Maximum; for example, Value 30 with Maximum 120 gives
            // 25.
            return (double)Owner.ScrollPanel.ScrollBarVertical.Value / (double)Owner.ScrollPanel.ScrollBarVertical.Maximum * 100;
        }
    }

    public double HorizontalViewSize => 100;

    /// <summary>
    /// Visible panel height over full tree height; for example, 200 over 800 gives 25.
    /// </summary>
    public double VerticalViewSize => (double)Owner.ScrollPanel.Height / (double)Owner.TreePanel.Height * 100;

    public bool HorizontallyScrollable => false;

    public bool VerticallyScrollable => true;

    # endregion
}
