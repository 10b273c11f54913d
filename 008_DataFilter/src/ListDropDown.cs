/*
 * Shows a borderless popup list of operation items. An XView hosting a ColumnPanel is wrapped in a
 * ToolStripControlHost, and each OperationItem becomes a clickable ItemElement in that panel.
 * SetItems rebuilds the children and ApplyDropDownStyle restyles them, and both finish with
 * ArrangeItems. ArrangeItems sizes the view to the laid-out panel and clips the popup to the
 * panel's corners. Clicking an item sets SelectedItem, which raises SelectedItemChanged, and
 * closes the popup. Glyph images come from the owning OperationListControl.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;

internal class ListDropDown : ToolStripDropDown
{
	private bool useLargeGlyphs;
	private readonly ColumnPanel panel;
	private readonly XView view;
	private readonly OperationListControl owner;
	private OperationItem selectedItem;

	public ListDropDown(OperationListControl owner)
	{
		this.owner = owner;
		AutoClose = true;
		this.AutoSize = true;
		Margin = Padding.Empty;
		Padding = Padding.Empty;
		panel = new ColumnPanel()
		{
			Style = new Style()
		};

		view = new XView() { AutoSizeElement = AutoSizeElement.Desired };
		view.BorderStyle = BorderStyle.None;
		view.ScrollBars = ScrollBars.None;
		view.Element = panel;
		var host = new ToolStripControlHost(view);
		host.Margin = Padding.Empty;
		host.Padding = Padding.Empty;
		host.AutoSize = false;
		host.AutoToolTip = false;
		this.Items.Clear();
		this.Items.Add(host); // it will dispose it
	}

	public void SetItems(IEnumerable<OperationItem>? items)
	{
		// Old elements are unhooked before they are cleared, so discarded elements stop routing
		// clicks to OnItemClick.
		foreach (ItemElement element in panel.Children)
		{
			element.Click -= OnItemClick;
		}
		panel.Children.Clear();
		// Null items produce an empty list, and OnOpening then cancels any attempt to open it.
		foreach (OperationItem item in items ?? Array.Empty<OperationItem>())
		{
			var element = new ItemElement(this)
			{
				Item = item,
				HitTestable = true,
				Focusable = true,
				ShowFocusRectangle = false
			};
			// A width of 0 collapses the image column when large glyphs are off. The height stays
			// 16 before DPI scaling.
			element.SetGlyphSize(UseLargeGlyphs ? 16 : 0);
			element.Click += OnItemClick;
			panel.Children.Add(element);
		}
		ArrangeItems();
	}

	public Image GetImage(Glyphs glyph, Color backColor, Color borderColor, Color innerColor)
	{
		return owner.GetImage(glyph, backColor, borderColor, innerColor);
	}

	public void ApplyDropDownStyle(BaseDropDownListStyle style)
	{
		DropShadowEnabled = style.DropDownShadow;
		panel.Style.Border = new Thickness(1);
		panel.Style.Corners = style.DropDownCorners;
		panel.Style.BorderColor = style.DropDownBorderColor;
		panel.Style.BackColor = style.DropDownBackColor;
		panel.Style.HorizontalAlignment = Alignment.Fill;
		foreach (Element element in panel.Children)
		{
			element.Style = new Style()
			{
				VerticalAlignment = Alignment.LeftTop,
				ChildSpacing = new Size(3, 0)
			};
			// Hot takes the normal margins, padding and corners after both styles are applied, so
			// hovering over an item does not change its size or shape.
			element.Style.Hot = new Style()
			{
				VerticalAlignment = Alignment.LeftTop,
				ChildSpacing = new Size(3, 0)
			};
			style.Items.ApplyToStyle(element.Style);
			style.Items.Hot.ApplyToStyle(element.Style.Hot);
			element.Style.Hot.Margins = element.Style.Margins;
			element.Style.Hot.Padding = element.Style.Padding;
			element.Style.Hot.Corners = element.Style.Corners;
		}
		ArrangeItems();
	}

	/// <summary>
	/// This sets the field directly, so no SelectedItemChanged is raised. The first match wins, and
	/// with no match the previous selection stays.
	/// </summary>
	public void SelectItemByValue(string value)
	{
		foreach (ItemElement element in panel.Children)
		{
			// String == is an ordinal, case-sensitive comparison.
			if (element.Item.Value == value)
			{
				selectedItem = element.Item;
				break;
			}
		}
	}

	public bool ContainsValue(string value)
	{
		foreach (ItemElement element in panel.Children)
		{
			if (element.Item.Value == value)
			{
				return true;
			}
		}
		return false;
	}

	public OperationItem? SelectedItem
	{
		get
		{
			return selectedItem;
		}
		set
		{
			if (selectedItem != value)
			{
				selectedItem = value;
				OnSelectedItemChanged();
			}
		}
	}

	public bool UseLargeGlyphs
	{
		get
		{
			return useLargeGlyphs;
		}
		set
		{
			useLargeGlyphs = value;
			// The new size is reapplied to existing elements. SetItems reads the flag for elements
			// it creates later.
			foreach (ItemElement element in panel.Children)
			{
				element.SetGlyphSize(UseLargeGlyphs ? 18 : 0);
			}
		}
	}

	public event EventHandler SelectedItemChanged;

	protected void OnSelectedItemChanged()
	{
		SelectedItemChanged?.Invoke(this, EventArgs.Empty);
	}

	private void ArrangeItems()
	{
		Corners corners;
		// The panel is measured with a temporary Graphics, and the view then takes the panel's
		// size, so the popup grows to fit its items.
		using (var graphics = view.CreateGraphics())
		{
			panel.Layout(graphics);
		}
		view.Width = panel.Width;
		view.Height = panel.Height;

		// The old region is disposed and cleared on every pass, so a panel without corners is left
		// unclipped and no stale shape remains.
		Region?.Dispose();
		Region = null;

		corners = panel.Style.Corners;
		if (corners.IsEmpty)
		{
			return;
		}
		if (!view.ClientRectangle.IsEmpty)
		{
			using (var path = DrawUtil.CreatePath(corners, false, view.ClientRectangle))
			{
				Region = new Region(path);
			}
		}
	}

	#region events

	private void OnItemClick(object? sender, EventArgs? e)
	{
		this.SelectedItem = ((ItemElement)sender!).Item;
		Close();
	}
	#endregion

	protected override void OnOpening(CancelEventArgs e)
	{
		// Selection is cleared on every open, so picking the same item again still raises
		// SelectedItemChanged. Opening with no items is cancelled.
		selectedItem = null;

		if (!panel.HasChildren)
		{
			e.Cancel = true;
		}

		base.OnOpening(e);
	}

	protected override void OnRightToLeftChanged(EventArgs e)
	{
		base.OnRightToLeftChanged(e);
		panel.RightToLeft = this.RightToLeft == RightToLeft.Yes;
	}

	/// <summary>
	/// A button element with a child element named "Image" whose picture is chosen in UpdateStyle
	/// from the item's glyph and the button state.
	/// </summary>
	private class ItemElement : ButtonElement
	{
		private OperationItem item;
		private readonly Element image;
		private readonly ListDropDown owner;

		public ItemElement(ListDropDown owner)
		{
			this.owner = owner;
			Style = new Style()
			{
				Hot = new Style()
			};
			this.image = new Element()
			{
				Style = new Style(this)
				{
					Name = "Image",
					BackImageAlignment = ImageAlignment.Center,
					BackImageScaling = ImageScaling.None,
					HorizontalAlignment = Alignment.LeftTop,
					VerticalAlignment = Alignment.LeftTop
				}
			};
			Children.Add(this.image);
		}
		public OperationItem? Item
		{
			get
			{
				return item;
			}
			set
			{
				if (item != value)
				{
					item = value;
					// A null item leaves the previous Text in place.
					if (item != null)
					{
						Text = item.Text;
					}
				}
			}
		}
		public void SetGlyphSize(int width)
		{
			image.Size = DpiScaler.Scale(new Size(width, 16));
		}
		protected override bool UpdateStyle(DynamicStyle style, Element host)
		{
			// The image style is handled here even when GlyphName does not parse as a Glyphs
			// member; in that case no BackImage is set. The pressed and hot states both use the
			// Hot colors.
			if (style.Name == "Image")
			{
				Glyphs glyph;
				if (item != null && Enum.TryParse(item.GlyphName, out glyph))
				{
					if (IsPressed)
					{
						style.BackImage = owner.GetImage(glyph, Style.Hot.BackColor, Style.Hot.ForeColor, Style.Hot.ForeColor);
					}
					else if (IsHot)
					{
						style.BackImage = owner.GetImage(glyph, Style.Hot.BackColor, Style.Hot.ForeColor, Style.Hot.ForeColor);
					}
					else
					{
						style.BackImage = owner.GetImage(glyph, Style.BackColor, Style.ForeColor, Style.ForeColor);
					}
				}
				return true;
			}

			return base.UpdateStyle(style, host);
		}
	}
}
