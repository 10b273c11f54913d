/*
 * Builds the drop-down list of a font picker. A FontPickerDropDown form hosts a scrolling
 * FontPickerListView, whose element is a FontPickerItemPanel of FontPickerItem rows; each row
 * holds an icon, the font name and sometimes a category label. Selection flows upward: a clicked
 * row raises ItemSelected, the panel marks it pressed and raises SelectionChanged, and the list
 * view re-raises that as its own event. Keys handled by the list view call the panel's move
 * methods and then scroll the selected row into view. Styles flow downward from the drop-down to
 * the list view, the panel and each row. The file also supplies an edit box whose text box keeps
 * append-style autocomplete.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using C1.Framework;
using C1.Framework.Accessibility;
using C1.Win.Input;
using C1.Win.Input.Base;
using C1.Win.Input.Styles;
using C1.Win.Input.Pickers.FontPicker.Styles;
using C1.Win.Themes;
using C1.Win.Util;

#region Internal classes
internal class FontPickerListView : XView, ISelectionNotifier, INamedItem, IStyleable
{
  private FontPickerItemPanel _panel;

  /// <summary>
  /// Last pointer position seen by OnMouseMove, so repeated move events at an unchanged position
  /// are ignored.
  /// </summary>
  internal Point lastMouseLocation;
  public event EventHandler SelectionChanged;

	float _itemHeight;
	int _dpi;

	/// <summary>
	/// Set true by Up, Down, PageUp and PageDown, and false by Enter; any other key leaves it
	/// unchanged.
	/// </summary>
	private bool _keyboardNavigating;

  public FontPickerListView(FontPickerOptions options)
  {
    _itemHeight = Defaults.FontSize;

    // XView and base.Element:
    BorderStyle = System.Windows.Forms.BorderStyle.None;
    ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
    AutoSizeElement = AutoSizeElement.Vertical;

    // ListBox:
    _panel = new FontPickerItemPanel(); // Vertical

		// Rows are added in the order of options.Items, which fixes each row's Index; Normal items
		// get NormalIcon and every other kind gets OtherIcon.
		foreach (FontPickerOptions.FontPickerItemData fi in options.Items)
    {
			if (fi.Kind == ItemKind.Normal)
				_panel.AddItem(fi, options.ItemStyle, options.CategoryStyle, options.NormalIcon, options.IconSize);
			else
				_panel.AddItem(fi, options.ItemStyle, options.CategoryStyle, options.OtherIcon, options.IconSize);
    }

		// Removed again in Dispose; a new delegate for the same method and target matches this one
		// for removal.
		_panel.SelectionChanged += new EventHandler(panel_FSelectedFontFamilyChanged);
    Element = _panel; // XView.Element
    Dpi = DeviceDpi;
  }

  /// <summary>
  /// Gets or Sets the name of the selected item
  /// </summary>
  public string SelectedName
  {
    get { return _panel.SelectedName; }
    // The panel setter does not raise SelectionChanged. A name with no matching row clears the
    // selection, and the scroll then falls back to the first row; the scroll runs even when the
    // name is unchanged.
    set
    {
      // local text has changed...
      if (_panel.SelectedName != value)
      {
        _panel.SelectedName = value;
      }
      // current selection could be changed by value...
      ScrollToSelected();
		}
  }

	public float ItemHeight
  {
    get { return _itemHeight; }
    set { _itemHeight = value; }
  }

	public int Dpi
	{
		get { return _dpi; }
		set { _dpi = value; }
	}

	public void ApplyStyle(BaseStyle style, int dpi)
	{
		_panel.ApplyStyle(style, dpi);
	}

	public bool KeyboardNavigating
	{
		get { return _keyboardNavigating; }
		set { _keyboardNavigating = value; }
	}

	public void ScrollToSelected()
  {
		// With no selection, the first row is the one scrolled into view.
		int index = _panel.SelectedItem == null ? 0 : _panel.SelectedItem.Index;
		ScrollIntoView(_panel.Children[index]);
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		switch (e.KeyData)
		{
			case Keys.Up:
				KeyboardNavigating = true;
				_panel.SelectPrevious(); break;
			case Keys.Down:
				KeyboardNavigating = true;
				_panel.SelectNext(); break;
			case Keys.PageUp:
				KeyboardNavigating = true;
				// Pages move by one less than the visible row count; for example, with a count of
				// 8, PageUp from index 10 lands on 3.
				_panel.MovePage(false, Defaults.VisibleItemCount - 1, false); break;
			case Keys.PageDown:
				KeyboardNavigating = true;
				// hideFirstItem adds one extra step only when nothing is selected: from -1 with a
				// step of 7, the index becomes -1 + 7 + 1 = 7, clamped to the last row.
				_panel.MovePage(true, Defaults.VisibleItemCount - 1, true); break;
			case Keys.Enter:
				KeyboardNavigating = false; break;
		}
		// Runs for every key, including ones not handled above, before the base handler sees the
		// key.
		ScrollToSelected();
		base.OnKeyDown(e);
	}

  /// <summary>
  /// Intercept the mouse move. Track hot items, so that when the user moves
  /// between items, we repaint, causing the native theme rendering to stop
  /// including the "hot" border.
  /// </summary>
  protected override void OnMouseMove(MouseEventArgs e)
  {
    // The base handler and the hot-row update run only when the pointer has actually moved; the
    // row under the pointer is found with HitTest and marked hot.
    if (lastMouseLocation != e.Location)
    {
      base.OnMouseMove(e);
      // update IsHot
      Element elem = HitTest();
      if (elem != null)
      {
        elem.IsHot = true;
      }
      lastMouseLocation = e.Location;
    }
  }

  public void SetItems(int iconSize, List<FontPickerOptions.FontPickerItemData> items)
  {
    // Existing rows are updated by position; no rows are added or removed.
    _panel.UpdateItems(iconSize, items);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _panel.SelectionChanged -= new EventHandler(panel_FSelectedFontFamilyChanged);
    }
    base.Dispose(disposing);
  }

	private void panel_FSelectedFontFamilyChanged(object sender, EventArgs e)
	{
		// Re-raised with the list view as sender, so subscribers never see the panel.
		SelectionChanged?.Invoke(this, e);
	}

	protected override AccessibleObject CreateAccessibilityInstance()
	{
		return new DropDownAccessibleObject(this);
	}
}

/// <summary>
/// Vertical panel of rows that tracks a single selection by both reference (SelectedItem) and
/// position (_selectedIndex); SetSelectedItem keeps the two in step.
/// </summary>
internal class FontPickerItemPanel : ColumnPanel, IStyledControl, IStyleable, ISelectionNotifier, INamedItem, IReadOnlyState, IAccessibleElementsHolder
{
  public FontPickerItem SelectedItem { get; set; }

  //-----------------------------------------------
  // Constructor:
  public FontPickerItemPanel()
  {
	  // -1 means nothing is selected.
	  _selectedIndex = -1;
    Style = new Style();
    Style.HorizontalAlignment = Alignment.Stretch;
  }

  //-----------------------------------------------
  // PublicMethods:
  public string SelectedName
  {
    get
    {
      if (_selectedIndex <= -1)
        return string.Empty;
      else
        return SelectedItem.Name;
    }
    set
    {
      // An unknown name makes FindItem return null, which clears the selection; false means no
      // SelectionChanged is raised.
      SetSelectedItem(FindItem(value), false);
    }
  }

  public void MovePage(bool isDown, int step, bool hideFirstItem = false)
  {
    if (isDown)
    {
      // The index is clamped to the last row, so a page down near the end stops there; PageUp
      // below is clamped to 0, so from -1 it also lands on the first row.
      _selectedIndex = Math.Min(_selectedIndex + step + ((_selectedIndex == -1 & hideFirstItem ? 1 : 0)), _itemCount - 1);
    }
    else
    {
      _selectedIndex = Math.Max(_selectedIndex - step, 0);
    }
    SetSelectedItem((FontPickerItem)Children[_selectedIndex], true);
  }

  public void SelectPrevious()
  {
    // Wraps: from the first row, or from no selection, it moves to the last row.
    if (_selectedIndex <= 0)
      _selectedIndex = _itemCount - 1;
    else
      _selectedIndex -= 1;
    SetSelectedItem((FontPickerItem)Children[_selectedIndex], true);
  }

  public void SelectNext()
  {
    // Wraps from the last row back to 0; from -1 it moves to 0.
    if (_selectedIndex == _itemCount - 1)
      _selectedIndex = 0;
    else
      _selectedIndex += 1;
    SetSelectedItem((FontPickerItem)Children[_selectedIndex], true);
  }

  public void AddItem(FontPickerOptions.FontPickerItemData value, Style itemStyle, Style categoryStyle, C1Icon icon, int iconSize)
  {
		// Passing _itemCount as the index makes each row's Index equal its position in Children,
		// as long as rows are added only here.
		Children.Add(new FontPickerItem(value, _itemCount, itemStyle, categoryStyle, icon, iconSize));
    // Subscribed before the count is incremented, so Children[_itemCount] is the row just added.
    SubscribeItem((FontPickerItem)Children[_itemCount]);
		_itemCount++;
  }

  public void UpdateItems(int iconSize, List<FontPickerOptions.FontPickerItemData> items)
  {
		// items is read in parallel with Children by position and must hold at least _itemCount
		// entries.
		for (int i = 0; i < _itemCount; i++)
		{
			((FontPickerItem) Children[i]).UpdateMetrics(iconSize, items[i]);
		}
		SetDirty(true);
	}

	//-----------------------------------------------
	// Private Methods:
	protected void SubscribeItem(FontPickerItem item)
  {
    item.ItemSelected += new EventHandler(OnItemSelected);
  }

  protected void UnsubscribeItem(FontPickerItem item)
  {
    item.ItemSelected -= new EventHandler(OnItemSelected);
  }

  protected void RaiseFontFamilyChanged(object sender, EventArgs e)
  {
    // The panel is always the sender, whatever sender was passed in.
    SelectionChanged?.Invoke(this, e);
  }

  /// <summary>
  /// Selects the item that raised the event and fires the selection change.
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  protected void OnItemSelected(object sender, EventArgs e)
  {
    SetSelectedItem((FontPickerItem)sender, true);
  }

  /// <summary>
  /// Changes the selected element displayed
  /// </summary>
  /// <param name="fpItem">Item to select</param>
  /// <param name="bFireFontChanged">Whether to raise the selection change</param>
  protected void SetSelectedItem(FontPickerItem fpItem, bool bFireFontChanged)
  {
    // Selecting the already-selected row returns early, so no second SelectionChanged is raised.
    if (SelectedItem == fpItem)
      return;

		// Clears the pressed look on the old row; the pressed state is what
		// RenderSelectionIndication draws.
		if (SelectedItem != null)
      SelectedItem.IsPressed = false;

		SelectedItem = fpItem;

    if (SelectedItem != null)
    {
      SelectedItem.IsPressed = true;
      _selectedIndex = SelectedItem.Index;
		}
    else
      _selectedIndex = -1;

    // Only user actions (clicks and keys) pass true; setting SelectedName passes false.
    if (bFireFontChanged)
      RaiseFontFamilyChanged(this, EventArgs.Empty);
  }
  
  /// <summary>
  /// Gets a element of the panel given their name
  /// </summary>
  /// <param name="text">Name of the element</param>
  /// <returns></returns>
  protected FontPickerItem FindItem(string text)
  {
    // The first row with a matching name wins; null is returned when none matches.
    foreach(FontPickerItem xfpItem in Children)
    {
      if (xfpItem.Name == text)
        return xfpItem;
    }
    return null;
  }
  //-----------------------------------------------
  // Events, Events Handlers, and Delegates:
  public event EventHandler SelectionChanged;

  //-----------------------------------------------
  // Nonpublic Fields:
  private int _itemCount = 0;
  private int _selectedIndex;

  private bool _finalized;

  //-----------------------------------------------

  public void ApplyStyle(BaseStyle style, int dpi)
  {
    FontPickerStyles ppstyle = style as FontPickerStyles;
    if (ppstyle != null)
    {
      // Only a FontPickerStyles applies the drop-down style here; the padding is then cleared
      // before DPI scaling.
      ppstyle.DropDown.ApplyToStyle(Style);
			Style.Padding = Thickness.Empty;
      DpiHelper.ScaleToDPI(Style, dpi);
    }
    // set child styles

    ComboBoxItemStyle sty = GetItemStyle(style);
    foreach (FontPickerItem _child in Children)
    {
			_child.ApplyStyle(sty, dpi);
    }
  }

  protected ComboBoxItemStyle GetItemStyle(BaseStyle baseStyle)
  {
    return (baseStyle as FontPickerStyles).DropDown.Item;
  }

  public bool IsReadOnly
  {
		get { return _finalized; }
		private set { _finalized = value; }
  }

	/// <summary>
	/// The IsReadOnly flag makes this run once: later calls do nothing, so handlers are removed and
	/// elements disposed only on the first call.
	/// </summary>
	protected override void FinalizeUI()
	{
		if (!IsReadOnly)
		{
			IsReadOnly = true;
			base.FinalizeUI();
			foreach (FontPickerItem child in Children)
			{
				UnsubscribeItem(child);
			}

			this.DisposeElements();
		}
	}

	#region Accessibility

	List<IAccessibleElement> IAccessibleElementsHolder.GetAccessibleElements()
	{
		return Children.GetAccessibleElements();
	}

	#endregion

	Style IStyledControl.FrameworkStyle
	{
		get { return Style; }
		set { Style = value; }
	}
}

internal class FontPickerDropDown : DropDownForm, INamedItem, IStyleable
{
  FontPickerListView _popup;

  /// <summary>
  /// Initializes a new instance of the <see cref="FontPickerDropDown"/> class.
  /// </summary>
  public FontPickerDropDown(C1DropDownControlBase owner) : base(owner)
  {
  }

  public string SelectedName
  {
    get { return XFpPopup.SelectedName; }
    set { XFpPopup.SelectedName = value; }
  }

  /// <summary>
  /// The height assumes every row is as tall as the first (IconSize plus vertical padding). For
  /// example, with an icon of 16, padding of 3 on each side and 8 visible rows, it is 8 × 22 = 176;
  /// an empty list gives 0.
  /// </summary>
  protected override Size GetContentSize()
  {
		//dropdown height:
		XFpPopup.Height = Defaults.VisibleItemCount * (_popup.Element.HasChildren
			? (_popup.Element.Children[0] as FontPickerItem).IconSize + _popup.Element.Children[0].Style.Padding.Height
			: 0);
		return base.GetContentSize();
  }

  private FontPickerListView XFpPopup
  {
    // The hosted control is cast once and cached.
    get { return (_popup ?? (_popup = (FontPickerListView)Control)); }
  }

  public override void ApplyStyle(BaseStyle style, int dpi)
  {
    // The list view is styled before the base form.
    XFpPopup.ApplyStyle(style,dpi);
		base.ApplyStyle(style, dpi);
		// Plain borders are used when rounded corners are set; the list view then drops its own
		// FixedSingle border.
		PlainBorders = !Corners.IsEmpty;
		FontPickerStyles fpStyle = (FontPickerStyles)style;

    base.BorderColor = fpStyle.DropDown.BorderColor;
    BackColor = fpStyle.DropDown.BackColor;

    XFpPopup.BorderColor = fpStyle.DropDown.BorderColor;
    XFpPopup.BorderStyle = PlainBorders ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
    // The tooltip takes the colors of an item's default state so it matches the rows.
    XFpPopup.EffectiveTooltip.ForeColor = ((ItemStyle<StateElementStyle>)fpStyle.DropDown.Item).Default.ForeColor;
    XFpPopup.EffectiveTooltip.BackColor = ((ItemStyle<StateElementStyle>)fpStyle.DropDown.Item).Default.BackColor;
    XFpPopup.EffectiveTooltip.BorderColor = fpStyle.DropDown.BorderColor;
		//this does not look good with rounded corners with gradient
		XFpPopup.EffectiveTooltip.BackgroundGradient = C1.Win.SuperTooltip.BackgroundGradient.None;
	}

	protected override void OnOwnerDropDownOpened()
	{
		// The order matters here: right-to-left mirroring, then the element width taken from the
		// client width, then Layout, and only then ScrollSize, so the scroll range matches the
		// laid-out content.
		XFpPopup.RightToLeft = DropDownOwner.IsRightToLeft ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
		_popup.Element.RightToLeft = DropDownOwner.IsRightToLeft;
		_popup.Element.Width = _popup.ClientSize.Width;
		_popup.Element.Layout();
		_popup.ScrollSize = _popup.Element.Size;

		base.OnOwnerDropDownOpened();
	}
}

/// <summary>
/// A list item to display in a font picker.
/// </summary>
internal class FontPickerItem : ItemElementBase<ComboBoxItemStyle>, INamedItem
{
	string _name;
	Font _itemfont;

	bool _isCategoryElementUsed;
	Font _categoryFont;
	int _categoryMargin;

	private bool itemViewExclusive;
	private int _index;
	private int _iconSize;

  /// <summary>
  /// Initializes a new instance of the <see cref="FontPickerItem"/> class.
  /// </summary>
  /// <param name="value">Font data of the item</param>
  /// <param name="elementIndex">Index of the item in the list</param>
  /// <param name="itemStyle">Style of the item text</param>
  /// <param name="categoryStyle">Style of the category text</param>
  /// <param name="icon">Icon of the item</param>
  /// <param name="iconSize">Icon size for all items</param>
  public FontPickerItem(FontPickerOptions.FontPickerItemData value, int elementIndex, Style itemStyle, Style categoryStyle, C1Icon icon, int iconSize)
		: base(true, new object[] {
			IconElement.CreateElement(icon, itemStyle),
			new FontNameTextElement(itemStyle, value.Name) })
  {
		Index = elementIndex;
		_itemfont = value.Font;
		_name = value.Name;
		IconSize = iconSize;

		if (value.HasCategory)
		{
			Children.Add(new FontNameTextElement(categoryStyle.Clone(), Defaults.CategoryText));
			_isCategoryElementUsed = true;
			_categoryFont = value.CategoryFont;
			_categoryMargin = value.CategoryMargin;
		}
	}

	#region Properties
	public int Index
	{
		get { return _index; }
		private set { _index = value; }
	}

	public int IconSize
	{
		get { return _iconSize; }
		private set { _iconSize = value; }
	}

  /// <summary>
  /// Gets and sets the font name
  /// </summary>
  public string Name
  {
		get { return _name; }
		set { _name = value; }
  }

	public override void Layout(Graphics g)
	{
		// Every row is IconSize plus vertical padding tall, matching the height FontPickerDropDown
		// uses for its content size.
		Height = IconSize + Style.Padding.Height;

		if (HasChildren)
		{
			Children[0].Height = Children[0].Width = IconSize;
			Children[1].Height = IconSize;

      if (_isCategoryElementUsed)
			{
				Children[2].Height = IconSize;
				// The name gets at least three icon widths, and the category gets what remains.
				// For example, with Width 300, IconSize 20 and margin 100, the name is max(180,
				// 60) = 180 and the category is 100. With Width 100, the name is 60 and the
				// category is 20.
				Children[1].Width = Math.Max(Width - Children[0].Width - _categoryMargin, 3 * IconSize);
				Children[2].Width = Width - Children[0].Width - Children[1].Width;
			}
			else
			{ 
				Children[1].Width = Width - IconSize;
			}
		}

		// The base layout runs only when the row is marked dirty.
		if (IsDirty)
			base.Layout(g);
	}

	/// <summary>
	/// Does nothing; in this file, hot tracking comes from FontPickerListView.OnMouseMove setting
	/// IsHot.
	/// </summary>
	public override void OnMouseEnter(EventArgs e)
	{
	}

	protected override void ApplyStyle(ComboBoxItemStyle its, int dpi)
  {
		base.ApplyStyle(its, dpi);
		// Exclusive selection view turns on the highlight drawn in RenderSelectionIndication.
		itemViewExclusive = its.SelectionView == SelectionView.Exclusive;

    // Calculate these once in ApplyStyle (when the size is set), instead
    // of hitting them repeatedly from Render.
    Style.ChildSpacing = ScaleToDeviceDPI(_Spacing);
		Style.Padding = ScaleToDeviceDPI(_Padding);
    // Spacing and padding are copied to every state so a row keeps its size when it becomes hot,
    // pressed or disabled.
    Style.Hot.ChildSpacing = Style.ChildSpacing;
		Style.Hot.Padding = ScaleToDeviceDPI(_Padding);
    Style.Pressed.ChildSpacing = Style.ChildSpacing;
		Style.Pressed.Padding = ScaleToDeviceDPI(_Padding);
		Style.HotPressed.ChildSpacing = Style.ChildSpacing;
		Style.HotPressed.Padding = ScaleToDeviceDPI(_Padding);
		Style.Disabled.ChildSpacing = Style.ChildSpacing;
		Style.Disabled.Padding = ScaleToDeviceDPI(_Padding);

		// The item's own font is set for the normal, hot, pressed and hot-pressed states, but not
		// for the disabled state.
		Style.Font = _itemfont;
    Style.Hot.Font = _itemfont;
    Style.Pressed.Font = _itemfont;
    Style.HotPressed.Font = _itemfont;

    Style.ImageScaling = ImageScaling.ShrinkIfLarger;
    Style.ImageAlignment = ImageAlignment.Stretch;
    Style.VerticalAlignment = Alignment.Middle;

		if (_isCategoryElementUsed)
			Children[2].Style.Font = _categoryFont;
	}

	public void UpdateMetrics(int iconSize, FontPickerOptions.FontPickerItemData value)
	{
		// Only stores the new values; they take effect at the next ApplyStyle and Layout. The name
		// and the presence of a category label stay as built.
		_itemfont = value.Font;
		_categoryFont = value.CategoryFont;
		_categoryMargin = value.CategoryMargin;
		IconSize = iconSize;
	}

	protected override ComboBoxItemStyle GetItemStyle(BaseStyle baseStyle)
  {
    // Falls back to the base lookup when the style is not a FontPickerStyles.
    return (baseStyle as FontPickerStyles)?.DropDown.Item ?? base.GetItemStyle(baseStyle);
  }

	public override void Render(Graphics graph, Rectangle r)
  {
    base.Render(graph, r);
		RenderSelectionIndication(graph, r);
	}

	private void RenderSelectionIndication(Graphics graph, Rectangle r)
	{
		//RenderSelection indication works without overriding styling
		if (!itemViewExclusive)
			return;

		// The highlight is drawn inside the margins, only for an enabled pressed row, using the
		// hot-pressed brush while the pointer is over it.
		if (IsEnabled && IsPressed)
    {
      r = Style.Margins.Deflate(r);
			//Draw highlight rectangle
			System.Drawing.Brush brush = IsHot ? Style.HotPressed.BorderBrush : Style.Pressed.BorderBrush;

      DrawUtil.DrawHighlightSelector(r, graph, brush, RightToLeft, false);
    }
  }

	#endregion

	/// <summary>
	/// Raised when the row is clicked, so its panel selects it.
	/// </summary>
	public event EventHandler ItemSelected;

	protected override void OnClick()
	{
		base.OnClick();
		// Raised after the base click handling; the owning panel listens for it and selects this
		// row.
		ItemSelected?.Invoke(this, EventArgs.Empty);
	}

	#region Accessibility

	protected override AccessibleRole AccessibleRole => AccessibleRole.MenuItem;

	protected override string AccessibleName => Name;

	#endregion

	#region Private Fields

  /// <summary>
  /// Unscaled values shared by all rows; ApplyStyle scales them for the device DPI.
  /// </summary>
  static Size _Spacing = new System.Drawing.Size(2, 2);
	static Thickness _Padding = new Thickness(3);

	#endregion
}

internal class FontNameTextElement : TextElement
{
	public FontNameTextElement(Style style, string text) : base(style, text)
	{
	}

	public override void RenderContent(Graphics graph, Rectangle r)
	{
		// A copy of the font GetFont returns is drawn with and disposed after drawing.
		using (Font font = (Font)Element.GetFont(this).Clone())
		{
			Thickness margins = Style.MarginsRtl;
			r = margins.Deflate(r);
			if (Text != null)
			{
				Thickness padding = Style.PaddingRtl;
				r = padding.Deflate(r);
				Size textSize = TextRenderer.MeasureText(Text, font);
				// Centers the text vertically. For example, a 24-pixel area with 15-pixel text
				// gives freeHeight 9 and moves Y down by 4; text taller than the area gives a
				// negative shift that moves it up.
				int freeHeight = r.Height - textSize.Height;
				r.Y += (freeHeight - 1) / 2;
				r.Height = textSize.Height;
				// Nothing is drawn for an empty or collapsed area, for vertical text direction, or
				// for empty text.
				if (r.Width > 0 && r.Height > 0 && Style.TextDirection == TextDirection.Normal && Text.Length > 0)
				{
					TextRenderer.DrawText(graph, Text, font, r, Element.GetForeColor(this, false), Style.TFormatFlags);
				}
			}
		}
	}
}
#endregion

internal class AutoCompleteTextBox : BaseTextBox
{
	protected override void OnParentChanged(EventArgs e)
	{
		base.OnParentChanged(e);

		// Re-applied whenever the parent changes, so the box always appends the completed text.
		if (AutoCompleteMode != AutoCompleteMode.Append)
		{
			AutoCompleteMode = AutoCompleteMode.Append;
		}
	}
}

internal class FontPickerEditBox : TextBoxHostBase
{
	public FontPickerEditBox(ParentEditor textBoxControl)
		: base(textBoxControl)
	{
	}

	/// <summary>
	/// Makes the host use the append-autocomplete text box instead of a plain TextBox.
	/// </summary>
	protected override TextBox CreateTextBoxControl()
	{
		return new AutoCompleteTextBox();
	}
}
