/*
 * Exposes the column picker's search box to UI Automation as an editable element that supports the
 * value pattern. The constructor subscribes to the box's selection, text, bounds, enabled and
 * focus events and turns each into a UIA event; Detach removes the same handlers. The provider has
 * no fragment root until the column picker provider calls SetParent, and until then its bounding
 * rectangle is empty and bounds changes are not reported. Navigation treats it as the root's first
 * child, with the first item provider as its next sibling.
 */
#nullable enable

using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Automation;
using System.Windows.Forms;
using System;
using C1.Win.Accessibility;

internal class SearchBoxProvider : IRawElementProviderFragment, IValueProvider
{
    private ColumnPickerSearchBox searchBox;
    /// <summary>
    /// Last reported enabled state; it starts at the bool default and flips on every
    /// EnabledChanged.
    /// </summary>
    private bool enabled;
    /// <summary>
    /// Set by SetParent; the owner view it exposes is needed to convert the search box bounds to
    /// the screen.
    /// </summary>
    private ColumnPickerProvider? fragmentRoot;

    internal bool IsFocused => searchBox.Focused;

    public Rect BoundingRectangle
    {
        get
        {
            if (fragmentRoot is null)
            {
                return Rect.Empty;
            }
            // The box's bounds are relative to the picker view, so they are mapped through the
            // owner view to screen coordinates.
            return fragmentRoot.Owner.RectangleToScreen(searchBox.Bounds).ToRect();
        }
    }

    public IRawElementProviderFragmentRoot? FragmentRoot => fragmentRoot;

    public ProviderOptions ProviderOptions
    {
        get
        {
            return ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;
        }
    }

    /// <summary>
    /// Has no host provider of its own; only the fragment root returns one.
    /// </summary>
    public IRawElementProviderSimple? HostRawElementProvider => null;

    public string Value => searchBox.Text;

    public bool IsReadOnly => searchBox.TextBox.ReadOnly;

    internal SearchBoxProvider(ColumnPickerSearchBox searchBox)
    {
        this.searchBox = searchBox;

        searchBox.SelectionMade += OnSelectionMade;
        searchBox.SearchTextChanged += OnSearchTextChanged;
        searchBox.BoundsChanged += OnBoundsChanged;
        searchBox.EnabledChanged += OnEnabledChanged;
        searchBox.GotFocus += OnGotFocus;
        // Focus loss is taken from the inner TextBox, while focus gain comes from the search box
        // itself.
        searchBox.TextBox.LostFocus += OnLostFocus;
        // Raised during construction, before any parent has been set.
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.NameProperty, null, GetPropertyValue(AutomationElementIdentifiers.NameProperty.Id)));
    }

    private void OnLostFocus(object? sender, System.EventArgs? e)
    {
        this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent, null);
    }

    private void OnGotFocus(object? sender, System.EventArgs? e)
    {
        this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent, null);
    }

    private void OnEnabledChanged(object? sender, System.EventArgs? e)
    {
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsEnabledProperty, this.enabled, !enabled));
        this.enabled = !enabled;
    }

    private void OnBoundsChanged(object? sender, C1.Win.Util.BoundsChangedEventArgs e)
    {
        // Skipped until a parent exists, because the new rectangle is mapped through the owner
        // view.
        if (fragmentRoot is null)
        {
            return;
        }
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.BoundingRectangleProperty, e.OldValue.ToDouble(), fragmentRoot.Owner.RectangleToScreen(e.NewValue).ToDouble()));
    }

    private void OnSearchTextChanged(object? sender, System.EventArgs? e)
    {
        // Text edits raise the text pattern's TextChanged event; SetValue raises a value-property
        // change instead.
        this.RaiseUiaEvent(TextPatternIdentifiers.TextChangedEvent, null);
    }

    private void OnSelectionMade(object? sender, System.EventArgs? e)
    {
        this.RaiseUiaEvent(TextPatternIdentifiers.TextSelectionChangedEvent, null);
    }

    internal void SetParent(ColumnPickerProvider peer)
    {
        this.fragmentRoot = peer;
    }

    /// <summary>
    /// Removes exactly the handlers the constructor added; the fragment root reference is kept.
    /// </summary>
    internal void Detach()
    {
        searchBox.SelectionMade -= OnSelectionMade;
        searchBox.SearchTextChanged -= OnSearchTextChanged;
        searchBox.BoundsChanged -= OnBoundsChanged;
        searchBox.EnabledChanged -= OnEnabledChanged;
        searchBox.GotFocus -= OnGotFocus;
        searchBox.TextBox.LostFocus -= OnLostFocus;
    }

    # region IRawElementProviderSimple

    public IRawElementProviderSimple[]? GetEmbeddedFragmentRoots()
    {
        return null;
    }

    public object? GetPatternProvider(int patternId)
    {
        if (patternId == ValuePatternIdentifiers.Pattern.Id)
        {
            return this;
        }
        return null;
    }

    public object? GetPropertyValue(int propertyId)
    {
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
        {
            return "SearchBox";
        }
        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
        {
            return ControlType.Edit.Id;
        }
        if (propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.BoundingRectangleProperty.Id)
        {
            return BoundingRectangle;
        }
        if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.IsPasswordProperty.Id)
        {
            return false;
        }
        return null;
    }

    public int[] GetRuntimeId()
    {
        return new int[] { 3, 0 };
    }

    public IRawElementProviderFragment? Navigate(NavigateDirection direction)
    {
        switch (direction)
        {
            // The parent of the current element.
            case NavigateDirection.Parent:
                return FragmentRoot;

            // Returns the next following sibling of the current element.
            case NavigateDirection.NextSibling:
                // The next sibling is the root's first item provider, or null when there is no
                // parent or there are no items.
                return fragmentRoot?.GetFirstChild();

            // Returns the preceding sibling of the current element.
            case NavigateDirection.PreviousSibling:
                // As the first child of the root, it has no preceding sibling.
                return null;
            default:
                return null;
        }
    }

    public void SetFocus()
    {
        searchBox.Focus();
    }

    # endregion

    #region IValueProvider

    public void SetValue(string value)
    {
        // The old text is read before assignment and the new text is re-read from the box
        // afterwards, so the property change carries both values.
        var oldValue = searchBox.Text;
        searchBox.Text = value;
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(ValuePatternIdentifiers.ValueProperty, oldValue, searchBox.Text));
    }

    #endregion
}
