/*
 * Exposes an accordion page's content area to UI Automation as a Pane that is a fragment root and
 * supports the Scroll pattern. The constructor announces that content loading has begun. Subscribe
 * then attaches to the page's EnabledChanged and BoundsChanged events and announces completion,
 * and Unsubscribe detaches them. The handlers turn page changes into UIA property-changed events,
 * using cached enabled and off-screen values as the old side. The scroll members map UIA scroll
 * amounts and percentages onto the page's HorizontalScroll and VerticalScroll.
 */
using System;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

using C1.Framework;
using C1.Win.Accordion;
using C1.Win.Accordion.Localization;
using C1.Win.Accessibility;

internal class PageContentProvider : IRawElementProviderFragmentRoot, IRawElementProviderFragment,
  IRawElementProviderSimple, IScrollProvider
{
    private C1AccordionPage _ownerPage;

    private IRawElementProviderFragmentRoot _root;

    /// <summary>
    /// Cached enabled value; the EnabledChanged handler reports it as the old value and then flips
    /// it.
    /// </summary>
    private bool _lastEnablingState;

    /// <summary>
    /// Last computed off-screen state, used so a change event is raised only when the state
    /// differs.
    /// </summary>
    private bool _lastOffscreenState;

    private bool _isListeningYet = false;

    /// <summary>
    /// Guards Subscribe, so handlers are attached and Completed is raised at most once until
    /// Unsubscribe clears the flag.
    /// </summary>
    internal bool IsSubscribed
    {
        get { return _isListeningYet; }
        private set { _isListeningYet = value;  }
    }

    public PageContentProvider(C1AccordionPage ownerPage,
      IRawElementProviderFragmentRoot root)
    {
        _ownerPage = ownerPage;
        this._root = root;
        _lastEnablingState = ownerPage.Enabled;

        // Seeds the off-screen cache without raising an event.
        _lastOffscreenState = UpdateOffscreenState(false);

        // Announces loading as begun at 0 percent; Subscribe later reports it completed at 100.
        UiAutomationExt.RaiseUiaEvent(this,
            AutomationElementIdentifiers.AsyncContentLoadedEvent,
            new AsyncContentLoadedEventArgs(AsyncContentLoadedState.Beginning, 0));
    }

    internal void Subscribe()
    {
        // A repeated call returns here, which prevents attaching the handlers twice and sending
        // duplicate events.
        if (IsSubscribed == true)
        {
            return;
        }

        _ownerPage.EnabledChanged += ownerPage_EnablingChanged;
        _ownerPage.BoundsChanged += OwnerPage_BoundsChanged;

        UiAutomationExt.RaiseUiaEvent(this,
          AutomationElementIdentifiers.AsyncContentLoadedEvent,
          new AsyncContentLoadedEventArgs(AsyncContentLoadedState.Completed, 100));

        IsSubscribed = true;
    }

    internal void Unsubscribe()
    {
        // Detaches both handlers without checking the flag, then clears it so a later Subscribe
        // attaches them again.
        _ownerPage.BoundsChanged -= OwnerPage_BoundsChanged;
        _ownerPage.EnabledChanged -= ownerPage_EnablingChanged;

        IsSubscribed = false; 
    }

    private C1Accordion ownerAccordion
    {
        get { return _ownerPage.Accordion; }
    }

    private void ownerPage_EnablingChanged(object sender, EventArgs e)
    {
        // Enabled is not re-read: the cached value is reported as old and its negation as new, and
        // then the cache is flipped, so each event is reported as a toggle.
        UiAutomationExt.RaiseUiaEvent(this,
            new AutomationPropertyChangedEventArgs(
                AutomationElementIdentifiers.IsEnabledProperty,
                    _lastEnablingState, !_lastEnablingState));

        _lastEnablingState = !_lastEnablingState;
    }

    private void OwnerPage_BoundsChanged(object sender, RectangleChangedEventArgs e)
    {
        UiAutomationExt.RaiseUiaEvent(this,
           new AutomationPropertyChangedEventArgs(
               AutomationElementIdentifiers.BoundingRectangleProperty,
                   UiAutomationExt.ToDouble(e.OldBounds),
                   UiAutomationExt.ToDouble(e.NewBounds)));

        // Bounds are checked again for off-screen state, because a move can bring the page into
        // view or take it out.
        UpdateOffscreenState(true);
    }


    #region Provide IRawElementProviderFragment

    public IRawElementProviderFragmentRoot FragmentRoot
    {
        get { return this._root; }
    }

    #endregion

    #region Provide IRawElementProviderSimple
    public IRawElementProviderSimple HostRawElementProvider
    {
        get
        {
            // Handle is read only on a live page whose accordion also exists and is not disposed;
            // otherwise there is no host provider.
            if (_ownerPage == null || _ownerPage.IsDisposed ||
                ownerAccordion == null || ownerAccordion.IsDisposed)
            {
                return null;
            }

            return AutomationInteropProvider.HostProviderFromHandle(_ownerPage.Handle);
        }
    }

    public ProviderOptions ProviderOptions
    {
        get { return ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading; }
    }

    public object GetPatternProvider(int patternId)
    {
        // Only the Scroll pattern is offered; other pattern ids get null.
        if (patternId == ScrollPattern.Pattern.Id)
        {
            return this;
        }

        return null;
    }

    public object GetPropertyValue(int propertyId)
    {
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
        {
            if (_ownerPage == null)
            {
                return "Accordion page";
            }

            // The name falls back to HeaderText when AccessibleName is null or empty, then goes
            // into the localized PageContentName format.
            string accName = _ownerPage.AccessibleName;

            if (string.IsNullOrEmpty(accName))
            {
                accName = _ownerPage.HeaderText;
            }

            return string.Format(Strings.UiaItems.PageContentName, accName);
        }

        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
        {
            return ControlType.Pane.Id;
        }

        if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
        {
            return true;
        }

        if (propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
        {
            return true;
        }

        if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
        {
            // Content counts as enabled only while the page is enabled, expanded and not closed.
            return _ownerPage != null &&
                    _ownerPage.Enabled &&
                    _ownerPage.IsExpanded &&
                    _ownerPage.IsClosed == false;
        }

        if (propertyId == AutomationElementIdentifiers.HasKeyboardFocusProperty.Id)
        {
            // True when the page or any child holds focus, even though the pane itself reports
            // that it cannot take focus.
            return _ownerPage != null && _ownerPage.ContainsFocus;
        }

        if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
        {
            return false;
        }

        if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
        {
            // Reading IsOffscreen refreshes the cache and may raise a change event.
            return UpdateOffscreenState(true);
        }

        return null;
    }

    public System.Windows.Rect BoundingRectangle
    {
        get
        {
            if (_ownerPage == null ||
                ownerAccordion == null)
            {
                return System.Windows.Rect.Empty;
            }

            // Page bounds are treated as accordion client coordinates: the location is mapped to
            // the screen and the size is kept.
            var rect = _ownerPage.Bounds;

            var location = rect.Location;

            return new System.Windows.Rect(
              ownerAccordion.PointToScreen(location).X,
              ownerAccordion.PointToScreen(location).Y,
              rect.Width, rect.Height);
        }
    }

    public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
    {
        return null;
    }

    public int[] GetRuntimeId()
    {
        // Unlike the close button, this always returns an id, built from AppendRuntimeId and this
        // object's hash code, even when the page is gone.
        return new int[] { AutomationInteropProvider.AppendRuntimeId, GetHashCode() };
    }

    public IRawElementProviderFragment Navigate(NavigateDirection direction)
    {
        // Parent is the fragment root. There is no next sibling and no child navigation.
        switch (direction)
        {
            case NavigateDirection.Parent:
                return this._root;

            case NavigateDirection.PreviousSibling:
                // The previous sibling is the header's HeaderController, but only while close
                // buttons are shown; otherwise there is none.
                if (ownerAccordion != null && ownerAccordion.PageSettings.ShowCloseButton)
                {
                    return _ownerPage.Header.HeaderController;
                }
                else
                {
                    return null;
                }

            default:
                return null;
        }
    }

    public void SetFocus()
    {
        _ownerPage.Focus();
    }

    public IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
    {
        // No hit-testing of children; every point yields null.
        return null;
    }

    public IRawElementProviderFragment GetFocus()
    {
        // As fragment root it reports itself as the focused element wherever focus is.
        return this;
    }

    #endregion

    #region Provide IScrollProvider

    public bool HorizontallyScrollable
    {
        get
        {
            if (_ownerPage is null)
            {
                return false;
            }

            return _ownerPage.HorizontalScroll.Visible;
        }
    }

    public double HorizontalScrollPercent
    {
        get
        {
            // Example: Minimum 0, Maximum 200 and Value 50 give 50 * 100 / 200 = 25 percent.
            if (_ownerPage is not null && HorizontallyScrollable)
            {
                // The scroll value as a percentage of the scrollbar's range; -1 means the
                // content cannot scroll.
                return (double)(_ownerPage.HorizontalScroll.Value - _ownerPage.HorizontalScroll.Minimum) * 100 /
                    (_ownerPage.HorizontalScroll.Maximum - _ownerPage.HorizontalScroll.Minimum);
            }

            return -1;
        }
    }

    public double HorizontalViewSize
    {
        get
        {
            if (_ownerPage is not null && HorizontallyScrollable)
            {
                // Example: page width 200 and a display rectangle 400 wide give a view size of 50
                // percent; 100 is returned when the axis cannot scroll.
                return (double)_ownerPage.Width / _ownerPage.DisplayRectangle.Width * 100;
            }

            return 100;
        }
    }

    public bool VerticallyScrollable
    {
        get
        {
            if (_ownerPage is null)
            {
                return false;
            }

            return _ownerPage.VerticalScroll.Visible;
        }
    }

    public double VerticalScrollPercent
    {
        get
        {
            if (_ownerPage is not null && VerticallyScrollable)
            {
                // The scroll value as a percentage of the scrollbar's range; -1 means the
                // content cannot scroll.
                return (double)(_ownerPage.VerticalScroll.Value - _ownerPage.VerticalScroll.Minimum) * 100 /
                    (_ownerPage.VerticalScroll.Maximum - _ownerPage.VerticalScroll.Minimum);
            }

            return -1;
        }
    }

    public double VerticalViewSize
    {
        get
        {
            if (_ownerPage is not null && VerticallyScrollable)
            {
                // Same ratio as the horizontal case, using heights.
                return (double)_ownerPage.Height / _ownerPage.DisplayRectangle.Height * 100;
            }

            return 100;
        }
    }

    /// <summary>
    /// Each axis moves only when it can scroll; the value is clamped to 0..Maximum of the
    /// scrollbar.
    /// </summary>
    public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
    {
        // The vertical axis is handled before the horizontal one. An axis that cannot scroll
        // ignores its amount, and NoAmount or any other value falls through its switch and leaves
        // the position unchanged.
        if (VerticallyScrollable)
        {
            int pos = _ownerPage.VerticalScroll.Value;

            switch (verticalAmount)
            {
                case ScrollAmount.LargeDecrement:
                    _ownerPage.VerticalScroll.Value = Math.Max(
                        pos - _ownerPage.VerticalScroll.LargeChange, 0);
                    break;

                case ScrollAmount.LargeIncrement:
                    // Example: Value 95, LargeChange 10 and Maximum 100 give Math.Min(105, 100) =
                    // 100.
                    _ownerPage.VerticalScroll.Value = Math.Min(
                        pos + _ownerPage.VerticalScroll.LargeChange, _ownerPage.VerticalScroll.Maximum);
                    break;

                case ScrollAmount.SmallDecrement:
                    _ownerPage.VerticalScroll.Value = Math.Max(
                        pos - _ownerPage.VerticalScroll.SmallChange, 0);
                    break;

                case ScrollAmount.SmallIncrement:
                    _ownerPage.VerticalScroll.Value = Math.Min(
                        pos + _ownerPage.VerticalScroll.SmallChange, _ownerPage.VerticalScroll.Maximum);
                    break;
            }
        }

        if (HorizontallyScrollable)
        {
            int pos = _ownerPage.HorizontalScroll.Value;

            switch (horizontalAmount)
            {
                case ScrollAmount.LargeDecrement:
                    _ownerPage.HorizontalScroll.Value = Math.Max(
                        pos - _ownerPage.HorizontalScroll.LargeChange, 0);
                    break;

                case ScrollAmount.LargeIncrement:
                    _ownerPage.HorizontalScroll.Value = Math.Min(
                        pos + _ownerPage.HorizontalScroll.LargeChange, _ownerPage.HorizontalScroll.Maximum);
                    break;

                case ScrollAmount.SmallDecrement:
                    _ownerPage.HorizontalScroll.Value = Math.Max(
                        pos - _ownerPage.HorizontalScroll.SmallChange, 0);
                    break;

                case ScrollAmount.SmallIncrement:
                    _ownerPage.HorizontalScroll.Value = Math.Min(
                        pos + _ownerPage.HorizontalScroll.SmallChange, _ownerPage.HorizontalScroll.Maximum);
                    break;
            }
        }
    }

    public void SetScrollPercent(double horizontalPercent, double verticalPercent)
    {
        // Fractions are truncated toward zero, so 37.9 becomes 37.
        int ha = (int)horizontalPercent;
        int va = (int)verticalPercent;

        // Values outside 0..100 leave the axis unchanged, so passing -1, the UIA no-scroll value,
        // skips that axis.
        if (HorizontallyScrollable && 0 <= ha && ha <= 100)
        {
            // Example: Minimum 0, Maximum 200 and 37 percent give 0 + 200 * 37 / 100 = 74, using
            // integer arithmetic.
            _ownerPage.HorizontalScroll.Value = _ownerPage.HorizontalScroll.Minimum +
                (_ownerPage.HorizontalScroll.Maximum - _ownerPage.HorizontalScroll.Minimum) * ha / 100;
        }

        if (VerticallyScrollable && 0 <= va && va <= 100)
        {
            _ownerPage.VerticalScroll.Value = _ownerPage.VerticalScroll.Minimum +
                (_ownerPage.VerticalScroll.Maximum - _ownerPage.VerticalScroll.Minimum) * va / 100;
        }
    }

    #endregion

    internal bool UpdateOffscreenState(bool raiseUiaEvent)
    {
        bool isOffScreen = true;

        // A collapsed page counts as off-screen without any check of its position.
        if (_ownerPage == null || ownerAccordion == null ||
            !_ownerPage.IsExpanded)
        {
            isOffScreen = true;
        }
        else
        {
            var rs = ownerAccordion.ScrollableRectangle;

            var headerRect = _ownerPage.Bounds;

            // For an expanded page, the accordion judges its bounds against the visible area.
            isOffScreen = ownerAccordion.IsOutOfView(headerRect);
        }

        // When asked to raise and the value changed, the cache is updated first, so the event's
        // old value is the negation of the new one; otherwise the cache is updated silently.
        if (raiseUiaEvent && _lastOffscreenState != isOffScreen)
        {
            _lastOffscreenState = isOffScreen;
        
            UiAutomationExt.RaiseUiaEvent(this,
                new AutomationPropertyChangedEventArgs(
                    AutomationElementIdentifiers.IsOffscreenProperty,
                        !_lastOffscreenState, _lastOffscreenState));
        }
        else
        {
            _lastOffscreenState = isOffScreen;
        }

        return isOffScreen;
    }
}
