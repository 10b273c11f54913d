/*
 * Exposes one accordion page to UI Automation as a tab-item fragment that sits under the
 * accordion's root provider and owns two children: the header controller and the page's own
 * automation provider. The constructor caches the enabled and offscreen state without raising
 * events, and Attach then builds the children, announces them, records the bounds and subscribes
 * to page events; Detach undoes the subscriptions and drops the header controller. Cached fields
 * for enabled state, offscreen state and bounds supply the old value when a property-changed event
 * is raised. Navigation, hit testing and focus queries choose between this provider and its two
 * children from the close-button setting and the expand state.
 */
using C1.Win.Accessibility;
using System;
using System.Drawing;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Linq;
using C1.Win.Accordion.Localization;

namespace C1.Win.Accordion
{
    internal class AccordionPageProvider : IRawElementProviderFragmentRoot,
        IRawElementProviderFragment, IRawElementProviderSimple,
        IExpandCollapseProvider, IScrollItemProvider, ISelectionItemProvider
    {
        public AccordionPageProvider(C1AccordionPage accordionPage, IRawElementProviderFragmentRoot accordion)
        {
            _accordionPage = accordionPage;
            _accordion = accordion;
            _isEnabled = _accordionPage.Enabled;
            // Passing false fills the cached offscreen flag without raising an event, because no
            // client knows about this element yet.
            _bIsOffscreen = UpdateOffscreenState(false);
            // Starting from Empty means the first UpdateBoundingRectangle call in Attach sees a
            // change for any page that has a size, and reports it.
            _bounds = Rectangle.Empty;
        }

        #region association
        internal void Attach()
        {
            // The IsHooked guard makes a repeated Attach a no-op, so events are never subscribed
            // twice and children are never announced twice.
            if (IsHooked)
            {
                return;
            }

            // The header controller has to exist before its runtime id can be put into the
            // ChildAdded notification.
            _accordionPage.Header.EnsureHeaderController();
            this.RaiseUiaEvent(new StructureChangedEventArgs(StructureChangeType.ChildAdded, _accordionPage.Header.HeaderController.GetRuntimeId()));

            _accordionPage.EnsureAutomationProvider();
            this.RaiseUiaEvent(new StructureChangedEventArgs(StructureChangeType.ChildAdded, _accordionPage.AutomationProvider.GetRuntimeId()));

            UpdateBoundingRectangle(true);

            _accordionPage.EnabledChanged += _page_EnabledChanged;
            _accordionPage.ExpandStateChanged += _page_ExpandStateChanged;
            _accordionPage.Element.GotFocus += this._page_GotFocus;
            _accordionPage.Element.LostFocus += this._page_LostFocus;

            // The page is reported as moving from offscreen to onscreen, whatever
            // UpdateOffscreenState computed at construction.
            this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsOffscreenProperty, true, false));

            IsHooked = true;
        }

        internal void Detach()
        {
            _accordionPage.EnabledChanged -= _page_EnabledChanged;
            _accordionPage.Element.GotFocus -= this._page_GotFocus;
            _accordionPage.Element.LostFocus -= this._page_LostFocus;
            _accordionPage.ExpandStateChanged -= _page_ExpandStateChanged;

            // Clearing the controller means the next Attach has EnsureHeaderController build a new
            // one; no structure-changed event is raised here.
            _accordionPage.Header.HeaderController = null;
            IsHooked = false;
        }
        private C1Accordion Accordion
        {
            get
            {
                return _accordionPage.Accordion;
            }
        }
        #endregion association

        #region event handlers

        private void _page_GotFocus(object sender, EventArgs e)
        {
            this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent);
        }
        private void _page_LostFocus(object sender, EventArgs e)
        {
            this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent);
        }
        private void _page_EnabledChanged(object sender, EventArgs e)
        {
            // The cached flag gives the old value and its inverse gives the new one, then the flag
            // is flipped; the enabled state is not read again, so the flag stays correct only
            // while each event matches exactly one toggle.
            this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsEnabledProperty, _isEnabled, !_isEnabled));
            _isEnabled = !_isEnabled;
        }
        private void _page_ExpandStateChanged(object sender, PageExpandStateChangedEventArgs e)
        {
            // The cached bounds are refreshed without raising an event, so a later
            // UpdateBoundingRectangle compares against the post-expand size instead of reporting
            // this change.
            _bounds = BoundingRectangle.ToRectangle();
        }
        #endregion event handlers

        #region IRawElementProviderSimple Members

        public IRawElementProviderSimple HostRawElementProvider
        {
            get { return this; }
        }

        public ProviderOptions ProviderOptions
        {
            get { return ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading; }
        }

        public object GetPatternProvider(int patternId)
        {
            // Expand/collapse, scroll-item and selection-item are all served by this object; any
            // other pattern id yields null.
            if (patternId == ExpandCollapsePattern.Pattern.Id ||
                patternId == ScrollItemPattern.Pattern.Id ||
                patternId == SelectionItemPattern.Pattern.Id)
            {
                return this;
            }
            return null;
        }

        public object GetPropertyValue(int propertyId)
        {
            if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            {
                if (_accordionPage == null)
                {
                    return "Accordion page";
                }

                // The name comes from AccessibleName and falls back to HeaderText when that is
                // null or empty; the help text further down uses the same fallback.
                var accessibleName = _accordionPage.AccessibleName;
                if (string.IsNullOrEmpty(accessibleName))
                {
                    accessibleName = _accordionPage.HeaderText;
                }

                return accessibleName;
            }
            else if (propertyId == AutomationElementIdentifiers.BoundingRectangleProperty.Id)
            {
                return BoundingRectangle;
            }
            else if (propertyId == AutomationElementIdentifiers.ClickablePointProperty.Id)
            {
                return new Point(0, 0);
            }
            else if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            {
                return ControlType.TabItem.Id;
            }
            else if (propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
            {
                return true;
            }
            else if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
            {
                return true;
            }
            else if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            {
                // The page reports enabled only when both the owning accordion and the page's
                // element are enabled.
                return _accordionPage != null && Accordion != null && Accordion.Enabled && _accordionPage.Element.Enabled;
            }
            else if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
            {
                return _accordionPage != null && _accordionPage.Element.Focusable;
            }
            else if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
            {
                return "C1AccordionPage";
            }
            else if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
            {
                // Reading this property recomputes the state with raiseEvent true, so a client
                // query can itself raise an IsOffscreen change event on this page and on its
                // children.
                return this.UpdateOffscreenState(true);
            }
            else if (propertyId == AutomationElementIdentifiers.HelpTextProperty.Id)
            {
                if (_accordionPage == null)
                {
                    return "";
                }

                var accessibleName = _accordionPage.AccessibleName;
                if (string.IsNullOrEmpty(accessibleName))
                {
                    accessibleName = _accordionPage.HeaderText;
                }

                if (_accordionPage.IsExpanded)
                {
                    // The localized format string for the current expand state receives the
                    // resolved name as its single argument.
                    return String.Format(Strings.UiaItems.ExpandedPageName, accessibleName);
                }
                else
                {
                    return String.Format(Strings.UiaItems.CollapsedPageName, accessibleName);
                }
            }
            // Any property not handled above returns null.
            return null;
        }

        #endregion

        #region IRawElementProviderFragment
        /// <summary>
        /// Bounds are Empty unless the page and both accordion references are present; otherwise
        /// they are the page element's rectangle from GetBounds with its origin moved into screen
        /// coordinates. For example, if PointToScreen maps the origin (10, 20) to (210, 320) and
        /// the size is 100x30, the result is (210, 320, 100, 30).
        /// </summary>
        public System.Windows.Rect BoundingRectangle
        {
            get
            {
                Rectangle rect = Rectangle.Empty;
                if (_accordion != null && _accordionPage != null && this.Accordion != null)
                {
                    Rectangle bounds = Accordion.GetBounds(_accordionPage.Element, true, true);

                    Point loc = bounds.Location;
                    // convert to screen coordinates
                    rect = new Rectangle(this.Accordion.PointToScreen(loc).X, this.Accordion.PointToScreen(loc).Y, bounds.Width, bounds.Height);
                }
                
                return rect.ToRect();
            }
        }

        public IRawElementProviderFragmentRoot FragmentRoot
        {
            get
            {
                return _accordion;
            }
        }

        public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
        {
            if (_accordionPage == null)
            {
                return null;
            }
            // The two embedded roots are the same objects that Attach ensures and announces as
            // ChildAdded.
            return new IRawElementProviderSimple[] { _accordionPage.Header.HeaderController, _accordionPage.AutomationProvider };
        }

        public int[] GetRuntimeId()
        {
            if (_accordionPage == null || Accordion == null)
            {
                return null;
            }

            // The id is a fixed leading value followed by the page's current index in Pages, so a
            // page at index 2 gets {3, 2}, and the id changes if pages are reordered. A page
            // missing from Pages has no id.
            int pageIndex = Accordion.Pages.IndexOf(_accordionPage);
            if (pageIndex > -1)
            {
                return new int[] { 3, pageIndex };
            }
            return null;
        }

        public IRawElementProviderFragment Navigate(NavigateDirection direction)
        {
            switch (direction)
            {
                case NavigateDirection.Parent:
                    // The parent is always the root passed to the constructor, even when the page
                    // or accordion reference is null.
                    return _accordion;
                case NavigateDirection.NextSibling:
                    return this.NavigateNextSibling();
                case NavigateDirection.PreviousSibling:
                    return this.NavigatePreviousSibling();
                case NavigateDirection.FirstChild:
                    return this.NavigateFirstChild();
                case NavigateDirection.LastChild:
                    return this.NavigateLastChild();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Nothing happens while the page or its accordion is missing; otherwise focus goes to the
        /// page element.
        /// </summary>
        public void SetFocus()
        {
            if (_accordionPage == null || Accordion == null)
            {
                return;
            }


            _accordionPage.Element.Focus();
        }

        public IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
        {
            if (_accordionPage == null || Accordion == null)
            {
                return null;
            }

            // Hit testing goes from the innermost part to the outermost. The close button is
            // checked first, then the page area, which maps to the AutomationProvider child, and finally this
            // provider's own bounds. A point that misses all three returns null.
            if (Accordion.PageSettings.ShowCloseButton && _accordionPage.Header.HeaderController != null)
            {
                if (_accordionPage.Header.HeaderController.BoundingRectangle.Contains((int)x, (int)y))
                {
                    return _accordionPage.Header.HeaderController;
                }
            }

            // The page bounds are converted to screen space through the parent control; a page
            // without a parent is tested against its raw Bounds.
            if ((_accordionPage.Parent?.RectangleToScreen(_accordionPage.Bounds) ?? _accordionPage.Bounds).Contains((int)x, (int)y))
            {
                return _accordionPage.AutomationProvider;
            }

            if (this.BoundingRectangle.Contains((int)x, (int)y))
            {
                return this;
            }
            return null;
        }

        public IRawElementProviderFragment GetFocus()
        {
            if (_accordionPage == null || Accordion == null)
            {
                return null;
            }

            // The collapse button having focus is reported as the header controller when the close
            // button is shown; otherwise focus anywhere inside the page maps to the content
            // provider, and null means focus is outside this page.
            if (Accordion.PageSettings.ShowCloseButton && _accordionPage.Header.CollapseButton.Focused)
            {
                return _accordionPage.Header.HeaderController;
            }

            if (_accordionPage.ContainsFocus)
            {
                return _accordionPage.AutomationProvider;
            }
            return null;
        }

        private IRawElementProviderFragment NavigateNextSibling()
        {
            if (_accordionPage == null || Accordion == null)
            {
                return null;
            }

            int index = Accordion.Pages.IndexOf(_accordionPage);
            if (index != -1)
            {
                // The neighbour index comes from GetNextEnabledPageIndex; -1 means there is none
                // and yields null. The sibling returned is the neighbouring page element's
                // PageLayout rather than another instance of this class.
                int next = Accordion.GetNextEnabledPageIndex(index, false);
                if (next != -1)
                {
                    return Accordion.Pages[next].Element.PageLayout;
                }
            }

            return null;
        }

        private IRawElementProviderFragment NavigatePreviousSibling()
        {
            if (_accordionPage == null || Accordion == null)
            {
                return null;
            }



            int index = Accordion.Pages.IndexOf(_accordionPage);
            if (index != -1)
            {
                // This mirrors NavigateNextSibling, using GetPreviousEnabledPageIndex and
                // returning the PageLayout of the page found.
                int previous = Accordion.GetPreviousEnabledPageIndex(index, false);
                if (previous != -1)
                {
                    return (Accordion.Pages[previous].Element.PageLayout);
                }
            }
            return null;
        }

        private IRawElementProviderFragment NavigateFirstChild()
        {
            if (_accordionPage == null || Accordion == null)
            {
                return null;
            }


            // Children are ordered header first, then content. A collapsed page with the close
            // button hidden has no children, so both the first-child and last-child lookups return
            // null.
            if (Accordion.PageSettings.ShowCloseButton)
            {
                return _accordionPage.Header.HeaderController;
            }

            if (_accordionPage.IsExpanded)
            {
                return _accordionPage.AutomationProvider;
            }

            return null;
        }

        private IRawElementProviderFragment NavigateLastChild()
        {
            if (_accordionPage == null || Accordion == null)
            {
                return null;
            }



            // The order is reversed from NavigateFirstChild: the content provider is last while
            // the page is expanded, and otherwise the header controller is last when shown.
            if (_accordionPage.IsExpanded)
            {
                return _accordionPage.AutomationProvider;
            }
            if (Accordion.PageSettings.ShowCloseButton)
            {
                return _accordionPage.Header.HeaderController;
            }
            return null;
        }
        #endregion INavigation

        #region IExpandCollapseProvider Members
        public ExpandCollapseState ExpandCollapseState
        {
            get
            {
                // The state is read straight from the page; only Expanded and Collapsed are ever
                // reported.
                if (_accordionPage.IsExpanded)
                {
                    return ExpandCollapseState.Expanded;
                }
                else
                {
                    return ExpandCollapseState.Collapsed;
                }
            }
        }

        /// <summary>
        /// Setting IsExpanded on the page raises no UIA event here; the page's ExpandStateChanged
        /// handler only refreshes the cached bounds.
        /// </summary>
        public void Collapse()
        {
            _accordionPage.IsExpanded = false;
        }

        public void Expand()
        {
            _accordionPage.IsExpanded = true;
        }
        #endregion

        #region IScrollItemProvider
        public void ScrollIntoView()
        {
            // Scrolling is delegated to the root only when it is an AccordionAutomationProvider;
            // with any other root the call does nothing.
            AccordionAutomationProvider pa = _accordion as AccordionAutomationProvider;
            if (pa != null)
            {
                pa.ScrollPageIntoView(_accordionPage);
            }
        }

        #endregion IScrollItemProvider

        #region ISelectionItemProvider

        public bool IsSelected
        {
            get
            {
                if (_accordionPage == null || Accordion == null)
                {
                    return false;
                }

                // A page is selected exactly when it is the accordion's ActivePage, so at most one
                // page reports selected at a time.
                return _accordionPage.Equals(Accordion.ActivePage);
            }
        }

        public IRawElementProviderSimple SelectionContainer
        {
            get
            {
                return _accordion;
            }
        }

        /// <summary>
        /// AddToSelection behaves the same as Select: it replaces the active page, because the
        /// accordion holds a single active page.
        /// </summary>
        public void AddToSelection()
        {
            if (_accordionPage == null || Accordion == null)
            {
                return;
            }

            Accordion.ActivePage = _accordionPage;
            this.RaiseUiaEvent(SelectionItemPattern.ElementSelectedEvent);
        }

        public void RemoveFromSelection()
        {
            if (_accordionPage == null || Accordion == null)
            {
                return;
            }

            // Only the page that is currently active clears ActivePage and raises the removal
            // event; for any other page the call does nothing.
            if (_accordionPage.Equals(Accordion.ActivePage))
            {
                Accordion.ActivePage = null;
                this.RaiseUiaEvent(SelectionItemPattern.ElementRemovedFromSelectionEvent);
            }
        }

        public void Select()
        {
            if (_accordionPage == null || Accordion == null)
            {
                return;
            }

            Accordion.ActivePage = _accordionPage;
            this.RaiseUiaEvent(SelectionItemPattern.ElementSelectedEvent);
        }

        #endregion ISelectionItemProvider

        #region IUIAIntrospect members

        /// <summary>
        /// The page this provider describes, and the root provider that serves as both parent and
        /// selection container.
        /// </summary>
        private C1AccordionPage _accordionPage;
        private IRawElementProviderFragmentRoot _accordion;
        /// <summary>
        /// The cached enabled flag gives the old value for IsEnabled change events.
        /// </summary>
        private bool _isEnabled;
        /// <summary>
        /// The last computed offscreen state; an event is raised only when a new computation
        /// differs from it.
        /// </summary>
        private bool _bIsOffscreen;
        /// <summary>
        /// The last bounds recorded, compared with the live BoundingRectangle to detect a change.
        /// </summary>
        private Rectangle _bounds;

        internal bool IsHooked { get; private set; }

        /// <summary>
        /// must be called on UI thread
        /// </summary>
        /// <param name="raiseEvent"></param>
        /// <returns></returns>
        internal bool UpdateOffscreenState(bool raiseEvent)
        {
            bool bIsOffscreen;
            // A missing page, a missing accordion or a closed page counts as offscreen, and in
            // that case the children are not updated.
            if (_accordionPage == null || 
                Accordion == null ||
                _accordionPage.IsClosed) 
            {
                bIsOffscreen = true;
            }
            else
            {
                var scrollRect = Accordion.ScrollableRectangle;
                var accordClient = Accordion.GetBounds(_accordionPage.Element, true, true);
                // Visibility is decided by IsOutOfView on the page element's bounds inside the
                // accordion.
                bIsOffscreen = Accordion.IsOutOfView(accordClient);

                // Children are refreshed with the same raiseEvent flag, so one query cascades to
                // the header controller and the content provider when they exist.
                _accordionPage.Header.HeaderController?.UpdateOffscreenState(raiseEvent);
                _accordionPage.AutomationProvider?.UpdateOffscreenState(raiseEvent);
            }

            // do not forcefully raiseevent
            if (raiseEvent && _bIsOffscreen != bIsOffscreen)
            {
                _bIsOffscreen = bIsOffscreen;
                // The old value is the inverse of the stored new value, which holds because the
                // event is raised only when the state flipped.
                this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsOffscreenProperty, !_bIsOffscreen, _bIsOffscreen));
            }
            else
                _bIsOffscreen = bIsOffscreen;
            return bIsOffscreen;
        }

        internal void UpdateBoundingRectangle(bool raiseEvent)
        {
            Rectangle oldBounds = _bounds;
            Rectangle newBounds = BoundingRectangle.ToRectangle();
            if (oldBounds != newBounds)
            {
                if (raiseEvent)
                {
                    this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.BoundingRectangleProperty,
                            oldBounds.ToDouble(), newBounds.ToDouble()));
                }

                _bounds = newBounds;
            }
        }
        #endregion
    }
}
