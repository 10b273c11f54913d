/*
 * Provides a clickable text label that, on mouse up, opens a ListDropDown of OperationItems below
 * itself. The control owns the drop-down and forwards items, selection, glyph size and styling to
 * it, and the drop-down holds the selected item. When the drop-down's selection changes, the label
 * text is updated and the change is raised again from this control. Glyph images are drawn by the
 * nearest FilterEditorHost ancestor at small size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;

internal class OperationListControl : TextElement
{
	private readonly ListDropDown dropDown;
	private bool showValue;

	public OperationListControl()
	{
		showValue = true;
		HitTestable = true;
		Style = new Style();
		Style.Hot = new Style();
		dropDown = new ListDropDown(this);

		DropDown.SelectedItemChanged += DropDown_SelectedItemChanged;
	}

	private void DropDown_SelectedItemChanged(object? sender, EventArgs? e)
	{
		// Text is updated before SelectedItemChanged fires, so handlers see the new label.
		Text = DropDown.SelectedItem?.Text ?? string.Empty;
		this.OnSelectedItemChanged();
	}

	public event EventHandler SelectedItemChanged;

	protected void OnSelectedItemChanged()
	{
		SelectedItemChanged?.Invoke(this, EventArgs.Empty);
	}

	internal ListDropDown DropDown
	{
		get
		{
			return dropDown;
		}
	}

	public bool ShowValue
	{
		get
		{
			return showValue;
		}
		set
		{
			showValue = value;
		}
	}

	public Image GetImage(Glyphs glyph, Color backColor, Color borderColor, Color innerColor)
	{
		// There must be a FilterEditorHost ancestor, or the cast result is null and the call
		// fails.
		return ((FilterEditorHost)GetParentOfType(typeof(FilterEditorHost))).GetImage(glyph, backColor, borderColor, innerColor, GlyphSize.Small);
	}

	public bool UseLargeGlyphs
	{
		get
		{
			return DropDown.UseLargeGlyphs;
		}

		set
		{
			DropDown.UseLargeGlyphs = value;
		}
	}

	public OperationItem? SelectedItem
	{
		get
		{
			return DropDown.SelectedItem;
		}
		set
		{
			if (DropDown.SelectedItem != value)
			{
				DropDown.SelectedItem = value;
			}
		}
	}

	public void SetItems(IEnumerable<OperationItem>? items)
	{
		DropDown.SetItems(items);
	}

	internal virtual void SetSelectedValue(string value)
	{
		// No event is raised. If no item matches, the previous selection remains and its text is
		// shown. The text is empty only when nothing is selected, which is the case after the
		// drop-down has opened and been dismissed without a pick.
		DropDown.SelectItemByValue(value);
		if (this.SelectedItem != null)
		{
			Text = this.SelectedItem.Text;
		}
		else
		{
			Text = string.Empty;
		}
	}

	internal bool ContainsValue(string value)
	{
		return DropDown.ContainsValue(value);
	}

	internal virtual void ApplyDropDownStyle(BaseDropDownListStyle style)
	{
		style.ApplyToStyle(this.Style);
		Style.Padding = new Thickness(4, 4);
		Style.HorizontalAlignment = Alignment.LeftTop;
		Style.VerticalAlignment = Alignment.LeftTop;
		Style.Border = new Thickness(1);
		style.Hot.ApplyToStyle(Style.Hot);
		Style.Hot.Padding = new Thickness(4, 4);
		Style.Hot.HorizontalAlignment = Alignment.LeftTop;
		Style.Hot.VerticalAlignment = Alignment.LeftTop;
		Style.Hot.Border = new Thickness(1);
		// Hot copies corners and margins from the normal style, so hover keeps the same outline.
		Style.Hot.Corners = Style.Corners;
		Style.Hot.Margins = Style.Margins;

		DropDown.ApplyDropDownStyle(style);
	}

	#region value support

	public override object GetValue()
	{
		// When ShowValue is false, this reports no value at all instead of the label text.
		return ShowValue ? base.GetValue() : null;
	}

	#endregion

	public override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);
		var rightToLeft = RightToLeft;
		var view = (XView)HostControl;
		var bounds = view.GetBounds(this);
		// The popup is anchored to the label's bottom edge, at the left corner normally or the
		// right corner in right-to-left layout.
		bounds.Y += bounds.Height;
		var direction = rightToLeft ? ToolStripDropDownDirection.BelowLeft : ToolStripDropDownDirection.BelowRight;
		var location = bounds.Location;
		if (rightToLeft)
		{
			location.X = bounds.Right;
		}
		DropDown.Show(view, location, direction);
	}

	protected override void OnRightToLeftChanged()
	{
		base.OnRightToLeftChanged();
		DropDown.RightToLeft = RightToLeft ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
	}
}
