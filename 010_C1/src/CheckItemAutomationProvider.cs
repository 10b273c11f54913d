/*
 * Exposes one PickerRow of a column picker to UI Automation as a tree item that supports the
 * toggle, expand-collapse and scroll-item patterns. The constructor subscribes to the row's focus,
 * enabled, expand-button and check-box events and turns each into a UIA event, so Detach is needed
 * to unhook them before the provider is dropped. Tree navigation and the fragment root come from
 * the ColumnPickerProvider, while screen bounds, names and visibility are read through its Owner.
 * UpdateOffscreen raises an event only when the cached off-screen state differs from the row's
 * current visibility.
 */
using C1.Win.FlexGrid;
using C1.Win.Accessibility;
using System;
using System.Windows.Automation.Provider;
using System.Windows.Automation;
using System.Drawing;
using System.Windows;
using System.Drawing.Imaging;

internal class CheckItemAutomationProvider : IRawElementProviderFragment, IRawElementProviderSimple, IToggleProvider, IScrollItemProvider, IExpandCollapseProvider
{
	/// <summary>
	/// Fragment root and source of navigation; when it is null, BoundingRectangle is Rect.Empty and
	/// the null-conditional lookups below return null.
	/// </summary>
	private ColumnPickerProvider _grid;
	/// <summary>
	/// Used only as the second element of the runtime id.
	/// </summary>
	private int _index;
	/// <summary>
	/// Last off-screen state reported by UpdateOffscreen; it starts false, so the first call raises
	/// an event only if the row is off screen.
	/// </summary>
	private bool _isOffScreen;
	bool _isEnabled;
	private readonly PickerRow _owner;

	internal PickerRow Element { get { return _owner; } }

	internal bool HasFocus { get { return _owner.Focused; } }

	public Rect BoundingRectangle
	{
		get
		{
			// Without a grid there is no control to map the row's coordinates to the screen.
			if (_grid == null)
			{
				return Rect.Empty;
			}
			else
			{
				return GetBoundingRectangle(_owner.Bounds);
			}
		}
	}

	public IRawElementProviderFragmentRoot FragmentRoot
	{
		get
		{
			return _grid;
		}
	}

	public ProviderOptions ProviderOptions
	{
		get
		{
			// ServerSideProvider marks this as a provider implemented inside the application
			// rather than a client-side proxy.
			return ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;
		}
	}

	public IRawElementProviderSimple HostRawElementProvider
	{
		get
		{
			// Null because the row is a fragment inside the picker, not a window; hosting is left
			// to the fragment root.
			return null;
		}
	}
	public ToggleState ToggleState
	{
		get
		{
			// Only On and Off are reported; there is no indeterminate state.
			if (_owner.CheckBox.Checked == false)
			{
				return ToggleState.Off;
			}
			return ToggleState.On;
		}
	}
	public ExpandCollapseState ExpandCollapseState
	{
		get
		{
			if (_owner.Expanded == false) return ExpandCollapseState.Collapsed;
			else return ExpandCollapseState.Expanded;
		}
	}

	internal CheckItemAutomationProvider(PickerRow row, ColumnPickerProvider grid, int index)
	{
		_owner = row;
		// Each handler attached here is removed in Detach, so any new subscription needs a
		// matching removal there.
		row.FocusChange += OnFocusedChanged;
		row.EnabledChanged += OnEnabledChanged;
		row.ExpandButton.Click += _owner_Tapped;
		row.CheckBox.CheckedChanged += CheckedChanged;
		_grid = grid;
		_index = index;
	}

	private void CheckedChanged(object sender, EventArgs e)
	{
		// Checked already holds the new value, so the old value is taken as its inverse.
		this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(TogglePatternIdentifiers.ToggleStateProperty, !_owner.CheckBox.Checked, _owner.CheckBox.Checked));
		this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(ValuePatternIdentifiers.ValueProperty, !_owner.CheckBox.Checked, _owner.CheckBox.Checked));
	}

	private void _owner_Tapped(object sender, EventArgs e)
	{
		// As with the check box, the old value is taken as the inverse of the current Expanded.
		this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(ExpandCollapsePatternIdentifiers.ExpandCollapseStateProperty, !_owner.Expanded, _owner.Expanded));
	}

	private Rect GetBoundingRectangle(Rectangle rect)
	{
		// Row bounds are relative to the owner control and are converted to screen coordinates.
		Rectangle recgrid = _grid.Owner.RectangleToScreen(rect);
		return new Rect(recgrid.X, recgrid.Y, recgrid.Width, recgrid.Height);
	}

	private void OnFocusedChanged(object sender, EventArgs e)
	{
		this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent, null);
	}

	private void OnEnabledChanged(object sender, EventArgs e)
	{
		// The old and new values come from the cached _isEnabled flag, which starts false and
		// flips on each event, not from the row itself.
		this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsEnabledProperty, _isEnabled, !_isEnabled));
		_isEnabled = !_isEnabled;
	}

	internal void Detach()
	{
		this._owner.FocusChange -= OnFocusedChanged;
		this._owner.EnabledChanged -= OnEnabledChanged;
		this._owner.ExpandButton.Click -= _owner_Tapped;
		this._owner.CheckBox.CheckedChanged -= this.CheckedChanged;
	}

	internal void UpdateOffscreen()
	{
		    // Passes false as the second argument, while the IsOffscreen property query in
		    // GetPropertyValue passes true.
		    var offscreen = !_grid.Owner.IsRowVisible(_owner, false);

			if (offscreen != _isOffScreen)
			{
				this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsOffscreenProperty, _isOffScreen, offscreen));
				_isOffScreen = offscreen;
			}
	}

	public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
	{
		return null;
	}

	public object GetPatternProvider(int patternId)
	{
		// The provider itself implements each supported pattern, so it returns this; any other
		// pattern id yields null.
		if (patternId == TogglePatternIdentifiers.Pattern.Id || patternId == ExpandCollapsePatternIdentifiers.Pattern.Id|| patternId == ScrollItemPatternIdentifiers.Pattern.Id)
		{
			return this;
			
		}
		return null;
	}

	public object GetPropertyValue(int propertyId)
	{
		// A name is reported for every row, with or without children.
		if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
		{
			// Null-conditional, so without a grid the name is null.
			return _grid?.Owner.GetItemText(_owner);
		}
	   
		else if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
			return ControlType.TreeItem.Id;
		else if (propertyId == AutomationElementIdentifiers.ClickablePointProperty.Id)
			return new System.Drawing.Point(0, 0);
		else if (propertyId == AutomationElementIdentifiers.ItemTypeProperty.Id)
			return ControlType.CheckBox.Id;
		else if (propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
			return true;
		else if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
			return true;
		else if (propertyId == AutomationElementIdentifiers.BoundingRectangleProperty.Id)
			return BoundingRectangle;
		else if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
			return !_grid?.Owner.IsRowVisible(_owner, true);
		else if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
			return true;
		else if (propertyId == AutomationElementIdentifiers.IsTogglePatternAvailableProperty.Id)
			return true;
		// Returning null for any other property lets UIA use its default value.
		return null;
	}

	public int[] GetRuntimeId()
	{
		// The runtime id must be unique among elements: 3 is a fixed prefix and _index tells the
		// rows apart, so each provider needs a distinct _index.
		return new int[] { 3, _index };
	}

	public IRawElementProviderFragment Navigate(NavigateDirection direction)
	{
		// Parent and siblings are resolved by the grid; PreviousSibling and any other direction
		// fall through to null.
		switch (direction)
		{
			case NavigateDirection.Parent:
				return _grid?.GetParentProvider(_owner);
			case NavigateDirection.NextSibling:
				return _grid?.GetNextSiblingProvider(_owner);
			case NavigateDirection.FirstChild:
				 var first= _grid?.GetFirstChildProvider(_owner);
				// The child provider is looked up first but discarded when the row is collapsed,
				// so collapsed rows report no children.
				if (!_owner.Expanded)
					return null;
				else
					return first;
			case NavigateDirection.LastChild:
				 var last= _grid?.GetLastChildProvider(_owner);
				if(!_owner.Expanded)
				return null;
			else
				 return last;
		}
		return null;
	}

	public void ScrollIntoView()
	{
		// Delegates scrolling to the owner and needs a non-null grid.
		_grid.Owner.ScrollToRow(_owner);
	}

	public void SetFocus()
	{
		_owner.Focus();
	}

	public void Toggle()
	{
		// Only inverts the check state; the toggle UIA events are raised by the CheckedChanged
		// handler, not here.
		_owner.CheckBox.Checked = !_owner.CheckBox.Checked;
	}

	public void Expand()
	{
		// Only sets Expanded; the expand-collapse UIA event is raised from the expand button's
		// Click handler, not here.
		_owner.Expanded = true;
	}

	public void Collapse()
	{
		_owner.Expanded = false;
	}
}
