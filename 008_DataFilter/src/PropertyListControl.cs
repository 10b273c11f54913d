/*
 * Provides a clickable label showing the chosen property name in brackets that, on mouse up, opens
 * a PropertyDropDown below itself. currentProperty holds the property set through
 * SelectPropertyByName, while the popup holds the user's pick. SelectedProperty prefers the
 * popup's pick. When the popup closes with a pick that differs from currentProperty,
 * SelectedItemChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;

internal class PropertyListControl : TextElement
{
	internal const string EllipsisText = "[...]";
	private PropertyItem currentProperty;
	private readonly PropertyDropDown popup;

	public PropertyListControl()
	{
		HitTestable = true;
		Text = "[...]";
		popup = new PropertyDropDown();
		Popup.Closed += Popup_Closed;
	}

	private void Popup_Closed(object? sender, ToolStripDropDownClosedEventArgs? e)
	{
		// The change event is raised on close only when Popup.SelectedItem differs from currentProperty.
		if (Popup.SelectedItem != currentProperty)
		{
			OnSelectedItemChanged();
		}
	}

	public void SetProperties(IEnumerable<PropertyItem>? properties)
	{
		// The old property is forgotten so that it is not reported against the new list.
		currentProperty = null;
		Popup.SetItems(properties);
	}

	public void SelectPropertyByName(string? name)
	{
		currentProperty = Popup.SelectItemByName(name);
		// The label is built from the name argument, not from the item found. For example, "Price"
		// shows "[Price]", and null or empty shows "[...]".
		if (string.IsNullOrEmpty(name))
		{
			Text = "[...]";
		}
		else
		{
			Text = "[" + name + "]";
		}
	}

	public PropertyItem? SelectedProperty
	{
		get
		{
			var property = Popup.SelectedItem;
			// Popup.SelectedItem takes precedence. currentProperty is the fallback when it is null.
			return property != null ? property : currentProperty;
		}
	}

	public void ApplyDropDownStyle(BaseDropDownListStyle style)
	{
		// The cast to object forces a reference null check that bypasses any == overload on the
		// style type.
		if ((object)Style == null)
		{
			Style = new Style();
		}
		style.ApplyToStyle(Style);
		Style.Padding = new Thickness(4, 4);
		Style.HorizontalAlignment = Alignment.LeftTop;
		Style.VerticalAlignment = Alignment.LeftTop;
		Style.Border = new Thickness(1);
		if ((object)Style.Hot == null)
		{
			Style.Hot = new Style();
		}
		style.Hot.ApplyToStyle(Style.Hot);
		Style.Hot.Padding = new Thickness(4, 4);
		Style.Hot.HorizontalAlignment = Alignment.LeftTop;
		Style.Hot.VerticalAlignment = Alignment.LeftTop;
		Style.Hot.Border = new Thickness(1);
		Style.Hot.Corners = Style.Corners;
		Style.Hot.Margins = Style.Margins;

		Popup.ApplyDropDownStyle(style);
	}

	internal PropertyDropDown Popup
	{
		get
		{
			return popup;
		}
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);
		var rightToLeft = RightToLeft;
		var view = (XView)HostControl;
		var bounds = view.GetBounds(this);
		bounds.Y += bounds.Height;
		var direction = rightToLeft ? ToolStripDropDownDirection.BelowLeft : ToolStripDropDownDirection.BelowRight;
		var location = bounds.Location;
		if (rightToLeft)
		{
			location.X = bounds.Right;
		}
		Popup.Show(view, location, direction);
	}

	protected override void OnRightToLeftChanged()
	{
		base.OnRightToLeftChanged();
		Popup.RightToLeft = RightToLeft ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
	}

	public event EventHandler SelectedItemChanged;

	protected void OnSelectedItemChanged()
	{
		SelectedItemChanged?.Invoke(this, EventArgs.Empty);
	}
}
