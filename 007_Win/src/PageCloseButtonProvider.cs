/*
 * Exposes a page's close button to UI Automation as a Button element that supports the Invoke
 * pattern. GetPropertyValue answers each query from the live state of the owner page and its
 * accordion. Invoke does not close anything itself; it posts a Close header click to the page. The
 * provider caches the last off-screen state, so UpdateOffscreenState raises a property-changed
 * event only when that state flips. Navigate places the button under the given fragment root, with
 * the page's own automation provider as its next sibling.
 */
using System;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

using C1.Framework;
using C1.Win.Accordion;
using C1.Win.Accordion.Localization;
using C1.Win.Accessibility;

internal class PageCloseButtonProvider : IRawElementProviderFragment, IRawElementProviderSimple, IInvokeProvider
{
    private C1AccordionPage _ownerPage;

    private IRawElementProviderFragmentRoot _root;

    /// <summary>
    /// Holds the page's Enabled value as read in the constructor.
    /// </summary>
    bool _lastEnablingState;

    /// <summary>
    /// The off-screen state last computed; UpdateOffscreenState compares against it to decide
    /// whether a change event is due.
    /// </summary>
    bool _lastOffscreenState;

    public PageCloseButtonProvider(C1AccordionPage ownerPage,
      IRawElementProviderFragmentRoot root)
    {
        _ownerPage = ownerPage;
        this._root = root;
        _lastEnablingState = ownerPage.Enabled;
        // Seeds the cache without raising an event; the call also sets the field itself to the
        // same value.
        _lastOffscreenState = UpdateOffscreenState(false);
    }

    private C1Accordion ownerAccordion
    {
        get { return _ownerPage.Accordion; }
    }

    // Provide IRawElementProviderSimple

    public IRawElementProviderSimple HostRawElementProvider
    {
        // Null because the button has no window of its own, so UIA reaches it only through its
        // fragment root.
        get { return null; }
    }

    public ProviderOptions ProviderOptions
    {
        get { return ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading; }
    }

    public object GetPatternProvider(int patternId)
    {
        // Only the Invoke pattern is offered; any other pattern id gets null.
        if (patternId == InvokePattern.Pattern.Id)
        {
            return this;
        }

        return null;
    }

    public object GetPropertyValue(int propertyId)
    {
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
        {
            // if the page is destroyed and then
            // this provider's property value will not be searched, 
            // but for the case this button need to have proper name in re-attaching,
            // giving the default fixed name is done 
            if (_ownerPage == null)
            {
                return "Close accordion page";
            }

            // The name falls back to HeaderText when AccessibleName is null or empty, and the
            // result goes into the localized PageCloseButtonName format.
            string accName = _ownerPage.AccessibleName;

            if (string.IsNullOrEmpty(accName))
            {
                accName = _ownerPage.HeaderText;
            }

            return string.Format(Strings.UiaItems.PageCloseButtonName, accName);
        }

        if (propertyId == AutomationElementIdentifiers.BoundingRectangleProperty.Id)
        {
            return BoundingRectangle;
        }

        if (propertyId == AutomationElementIdentifiers.ClickablePointProperty.Id)
        {
            return new System.Drawing.Point(0, 0);
        }

        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
        {
            return ControlType.Button.Id;
        }

        if (propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
        {
            return true;
        }

        if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
        {
            return true;
        }

        if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
        {
            // Enabled only while page and accordion both exist, the accordion and the page's
            // element are both enabled, and close buttons are shown.
            return _ownerPage is not null &&
                    ownerAccordion is not null &&
                    ownerAccordion.Enabled &&
                    _ownerPage.Element.Enabled &&
                    ownerAccordion.PageSettings.ShowCloseButton;
        }

        if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
        {
            // Focusable only if the page's element is focusable and close buttons are shown; a
            // missing page or accordion gives false.
            return _ownerPage is not null && _ownerPage.Element.Focusable &&
                    ownerAccordion is not null &&
                    ownerAccordion.PageSettings.ShowCloseButton;
        }

        if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
        {
            return "Button";
        }

        if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
        {
            // Reading IsOffscreen also refreshes the cache and raises a change event if the state
            // moved since the last check.
            return UpdateOffscreenState(true);
        }

        if (propertyId == AutomationElementIdentifiers.AcceleratorKeyProperty.Id)
        {
            return "Delete";
        }

        return null;
    }

    public System.Windows.Rect BoundingRectangle
    {
        get
        {
            // Empty when there is no root or no accordion.
            if (this._root is null ||
              ownerAccordion is null)
            {
                return System.Windows.Rect.Empty;
            }

            // The collapse button's bounds are mapped from accordion client coordinates to the
            // screen; only the location is converted, and width and height carry over unchanged.
            var rect = ownerAccordion.GetBounds(_ownerPage.Header.CollapseButton, true, true);

            var location = rect.Location;

            return new System.Windows.Rect(
              ownerAccordion.PointToScreen(location).X,
              ownerAccordion.PointToScreen(location).Y,
              rect.Width, rect.Height);
        }
    }

    public IRawElementProviderFragmentRoot FragmentRoot
    {
        get { return this._root; }
    }

    public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
    {
        return null;
    }

    public int[] GetRuntimeId()
    {
        // No runtime id while the page or accordion is gone. Otherwise the id is AppendRuntimeId
        // followed by the identity hash, which stays fixed for this object's life even if
        // GetHashCode is overridden.
        if (_ownerPage == null || ownerAccordion == null)
        {
            return null;
        }

        return new int[] { AutomationInteropProvider.AppendRuntimeId,
            System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this) };
    }

    public IRawElementProviderFragment Navigate(NavigateDirection direction)
    {
        // Parent is the fragment root and the next sibling is the page's provider; every other
        // direction, including children, yields null.
        switch (direction)
        {
            case NavigateDirection.Parent:
                return this._root;

            case NavigateDirection.NextSibling:
                return _ownerPage.AutomationProvider;

            default:
                return null;
        }
    }

    public void SetFocus()
    {
        // Focus goes to the header's collapse button control.
        _ownerPage.Header.CollapseButton.Focus();
    }

    public void Invoke()
    {
        // Applies the same rule as the IsEnabled property; UIA expects ElementNotEnabledException
        // when a client invokes a disabled element.
        if ((bool)GetPropertyValue(AutomationElementIdentifiers.IsEnabledProperty.Id) == false)
        { 
            throw new ElementNotEnabledException();
        }

        if (_ownerPage != null)
        {
            // BeginInvoke queues HandleHeaderClick on the page's UI thread and returns at once, so
            // the automation caller does not wait for the page to close. The sender is this
            // provider, and the returned async result is discarded.
            _ = _ownerPage.BeginInvoke(
              new EventHandler<PageHeaderClickEventArgs>(_ownerPage.HandleHeaderClick),
              this, new PageHeaderClickEventArgs(_ownerPage, HeaderClickType.Close));
        }
    }

    internal bool UpdateOffscreenState(bool raiseUiaEvent)
    {
        bool isOffScreen = true;
       
        // The button counts as off-screen when the page or accordion is missing, close buttons are
        // hidden, or the page is closed.
        if (ownerAccordion == null || _ownerPage == null ||
            ownerAccordion.PageSettings.ShowCloseButton == false ||
            _ownerPage.IsClosed)
        {
            isOffScreen = true;
        }
        else
        {
            var rs = ownerAccordion.ScrollableRectangle;
            var headerRect = ownerAccordion.GetBounds(_ownerPage.Header.CollapseButton, true, true);
            // Otherwise the accordion decides from the collapse button's bounds whether it lies
            // out of view.
            isOffScreen = ownerAccordion.IsOutOfView(headerRect);
        }
            
        // When asked to raise and the value changed, the cache is updated first, so the event's
        // old value is the negation of the new one. In every other case the cache takes the new
        // value silently.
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
