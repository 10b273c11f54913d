/*
 * Row panel that pairs a tag editor host with a drop-down button and keeps them in step with a
 * CheckListBridge owner. The constructor subscribes to the owner's collection, property and
 * item-value events and to the editor's size, style and text events, and Dispose removes the same
 * handlers. Owner changes reach the tags display through OnCollectionChanged, OnPropertyChanged
 * and OnNodeSelected, while input from the editor goes up to the enclosing C1MultiSelect, found as
 * the host control's parent. LayoutChildren sizes both children and, with AutoSize on, resizes
 * that C1MultiSelect to fit them.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Input;
using C1.Win.Input.Theme.MultiSelect;
using C1.Win.TreeView;

internal partial class TagsElement : RowPanel, IDisposable
{
  private MultiSelectThemeProvider _themeProvider;
  private CheckListBridge _owner;
  private TagEditorHost _tagsDisplay;
  /// <summary>
  /// Added after the tags display, so it is the last child, which LayoutChildren measures in
  /// AutoSize mode.
  /// </summary>
  private PopupElement _ddBtnHost;

  internal TagEditorHost TagsDisplayElement
  {
    get { return _tagsDisplay; }
  }

  public TagsElement(CheckListBridge viewOwner, MultiSelectThemeProvider themeProvider)
  {
    _themeProvider = themeProvider;
    _owner = viewOwner;
    _owner.CollectionChanged += OnCollectionChanged;
    _owner.PropertyChanged += OnPropertyChanged;
    _owner.ItemValueChanged += OnNodeSelected;

    var children = this.Children;

    _tagsDisplay = new TagEditorHost();

    _themeProvider.Host = _tagsDisplay.TagEditor.ThemeHolder;
    _tagsDisplay.TagEditor.SizeChanged += TagEditorInner_SizeChanged;
    _tagsDisplay.TagEditor.StylesChanged += OnStylesChanged;
    _tagsDisplay.TagEditor.TextChanged += TextBoxInner_TextChanged;
    _tagsDisplay.AutoCompleteRequested += TagsDisplayElement_SearchFilterChanged;
    children.Add(_tagsDisplay);

    _ddBtnHost = new PopupElement(_themeProvider);
    children.Add(_ddBtnHost);

    Style = new Style(this);
    Style.VerticalAlignment = Alignment.Center;

    this.OnThemeChanged();
  }

  public C1TagEditor TagEditor
  {
    get
    {
      return _tagsDisplay.TagEditor;
    }
  }

  /// <summary>
  /// Pass-through to the editor's ElementFlag; reads false and ignores writes once Dispose has
  /// cleared _tagsDisplay.
  /// </summary>
  public bool HeaderEditCharacter
  {
    get
    {
      if (_tagsDisplay != null && _tagsDisplay.TagEditor != null)
      {
        return _tagsDisplay.TagEditor.ElementFlag;
      }

      return false;
    }
    set
    {
      if (_tagsDisplay != null && _tagsDisplay.TagEditor != null)
      {
        _tagsDisplay.TagEditor.ElementFlag = value;
      }
    }
  }

  /// <summary>
  /// When true, LayoutChildren takes the child sizes from the tag editor and resizes the enclosing
  /// C1MultiSelect, and editor size changes trigger a new layout.
  /// </summary>
  public bool AutoSize
  {
    get
    {
      if (_tagsDisplay != null && _tagsDisplay.TagEditor != null)
      {
        return _tagsDisplay.TagEditor.AutoSize;
      }

      return false;
    }
    set
    {
      if (_tagsDisplay != null && _tagsDisplay.TagEditor != null)
      {
        _tagsDisplay.TagEditor.AutoSize = value;
      }
    }
  }

  /// <summary>
  /// Requires _tagsDisplay, so only valid before Dispose.
  /// </summary>
  public string AutocompleteText
  {
    get
    {
      return _tagsDisplay.TagText;
    }
    set
    {
      _tagsDisplay.TagText = value;
    }
  }

  public bool IsEditing
  {
    get
    {
      return _tagsDisplay.IsTagEditing;
    }
  }

  public PopupElement DropDownButtonHostElement
  {
    get
    {
      return _ddBtnHost;
    }
  }

  public void DestroyAutocompleteTimer()
  {
    _tagsDisplay?.Reflow();
  }

  public bool Focus()
  {
    return _tagsDisplay.TagEditor.Focus();
  }

  public void SelectAutocompleteItem(string text)
  {
    _owner.SelectItem(text);
  }

  /// <summary>
  /// Detaches exactly the handlers the constructor attached, so neither the editor nor the owner
  /// keeps a reference to this element through its events. Afterwards _tagsDisplay is null, which
  /// the null-checked members treat as nothing to do; a second call only repeats the owner
  /// removals, which then have no effect.
  /// </summary>
  public void Dispose()
  {
    if (_tagsDisplay != null)
    {
      _tagsDisplay.AutoCompleteRequested -= TagsDisplayElement_SearchFilterChanged;
      _tagsDisplay.TagEditor.SizeChanged -= TagEditorInner_SizeChanged;
      _tagsDisplay.TagEditor.StylesChanged -= OnStylesChanged;
      _tagsDisplay.TagEditor.TextChanged -= TextBoxInner_TextChanged;
      _tagsDisplay.Dispose();
      _tagsDisplay = null;
    }

    if (_owner != null)
    {
      _owner.CollectionChanged -= OnCollectionChanged;
      _owner.PropertyChanged -= OnPropertyChanged;
      _owner.ItemValueChanged -= OnNodeSelected;
    }
  }

  /// <summary>
  /// The display is reflowed before the drop-down state flips; when the host control's parent is
  /// not a C1MultiSelect, only the reflow happens.
  /// </summary>
  public void ToggleDropDown()
  {
    if (_tagsDisplay != null)
    {
      _tagsDisplay.Reflow();
    }

    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.DroppedDown = !parent.DroppedDown;
    }
  }

  public void HideTagsDropDown()
  {
    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.DroppedDown = false;
    }
  }

  /// <summary>
  /// Each Input method below hands an event from the header edit to the matching HeaderEdit method
  /// of the enclosing C1MultiSelect, found as the host control's parent; without one the event is
  /// dropped.
  /// </summary>
  public void InputTextComposition(EventArgs e)
  {
    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.HeaderEditCompostitionStart(e);
    }
  }

  public void InputMouseDown(MouseEventArgs e)
  {
    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.HeaderEditOnMouseDown(e);
    }
  }

  public void InputTextChanged(EventArgs e)
  {
    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.HeaderEditOnTextChanged(e);
    }
  }

  public void InputMouseUp(MouseEventArgs e)
  {
    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.HeaderEditOnMouseUp(e);
    }
  }

  public void InputMouseMove(EventArgs e)
  {
    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.HeaderEditOnMouseMove(e);
    }
  }

  public void InputMouseEnter(EventArgs e)
  {
    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.HeaderEditOnMouseEnter(e);
    }
  }

  public void InputMouseLeave(EventArgs e)
  {
    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.HeaderEditOnMouseLeave(e);
    }
  }

  public void InputKeyDown(KeyEventArgs e)
  {
    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.HeaderEditOnKeyDown(e);
    }
  }

  public void FilterDataSource(string searchFilterText)
  {
    _owner.DeselectItem(searchFilterText);
  }

  public void UpdateSearchText(string oldText, string newText)
  {
    _owner.ReplaceItem(oldText, newText);
  }

  public void SelectItems(string[] items)
  {
    _owner.SetSelectedItems(items);
  }

  /// <summary>
  /// Only RightToLeft.Yes turns the layout right-to-left; No and Inherit both clear it. The editor
  /// is then selected.
  /// </summary>
  public void RightToLeftCHanged(RightToLeft rtl)
  {
    this.RightToLeft = rtl == System.Windows.Forms.RightToLeft.Yes;
    _tagsDisplay.TagEditor.Select();
  }

  /// <summary>
  /// Sizes the drop-down button and the tags display before the base panel positions them, then in
  /// AutoSize mode grows or shrinks the enclosing C1MultiSelect to fit.
  /// </summary>
  protected override void LayoutChildren(Graphics g)
  {
    var cb = ContentBounds;
    var origLeft = cb.X;
    var origTop = cb.Y;

    if (_ddBtnHost.Visible)
    {
      // A positive themed width is scaled to the device DPI; zero or less falls back to the
      // system's vertical scroll bar width at that DPI, so the button matches a scroll bar.
      _ddBtnHost.Width = MultiSelectStyles.DropDownButton.Width > 0
        ? ScaleToDeviceDPI(MultiSelectStyles.DropDownButton.Width)
        : SystemInformation.GetVerticalScrollBarWidthForDpi(GetDeviceDPI());
    }
    else
    {
      // A hidden button takes no width, leaving all of it to the tags display.
      _ddBtnHost.Width = 0;
    }

    if (!this.AutoSize)
    {
      // The display fills what the button leaves: content 200 wide with a 20-wide button gives
      // 180.
      _tagsDisplay.Width = cb.Width - _ddBtnHost.Width;
    }
    else
    {
      // In AutoSize mode the editor's own size drives the panel, and the button takes the same
      // height as the display.
      _tagsDisplay.Width = _tagsDisplay.TagEditor.Width;
      _tagsDisplay.Height = _tagsDisplay.TagEditor.Height;
      _ddBtnHost.Height = _tagsDisplay.Height;
    }

    base.LayoutChildren(g);

    if (this.AutoSize)
    {
      var ms = this.HostControl.Parent as C1MultiSelect;
      if (ms != null)
      {
        var children = this.Children;
        if (children.Count > 0)
        {
          var lastChild = children[children.Count - 1];
          if (!this.RightToLeft)
          {
            // Width is the last child's right edge plus the left content offset: origLeft 2 with
            // the last child at X 182 and 20 wide gives 204.
            ms.Width = lastChild.Location.X + lastChild.Width + origLeft;
            ms.Height = lastChild.Location.Y + lastChild.Height + origTop;
          }
          else
          {
            // in RTL layout, the last element will be on the left side of the whole control, but with an offset
            var totalWidth = 0;
            // Summing widths gives the run of children whatever their order: widths 180 and 20
            // with origLeft 2 give 202.
            foreach (Element t in children)
            {
              totalWidth += t.Width;
            }
            ms.Width = totalWidth + origLeft;
            ms.Height = lastChild.Location.Y + lastChild.Height + origTop;

          }
        }
      }
    }
  }

  private void OnStylesChanged(object sender, EventArgs e)
  {
    OnThemeChanged();
  }

  /// <summary>
  /// Cast with as, so the provider's CurrentStyle must be MultiSelectStyles; otherwise this is null
  /// and every reader throws.
  /// </summary>
  private MultiSelectStyles MultiSelectStyles
  {
    get { return _themeProvider.CurrentStyle as MultiSelectStyles; }
  }

  /// <summary>
  /// Only the panel itself is restyled here; other elements get the base behaviour. The border
  /// thickness comes from the theme, while the border brush and background follow the inner display
  /// by state: Hot replaces the normal background and HotPressed replaces Hot. Outside Hot, Pressed
  /// applies, and a disabled panel then takes Disabled over it; a hot panel returns before the
  /// Enabled test.
  /// </summary>
  protected override bool UpdateStyle(DynamicStyle style, Element element)
  {
    if (!(element is TagsElement))
      return base.UpdateStyle(style, element);

    var displayElement = _tagsDisplay.GetElement();
    var theStyle = displayElement.Style;
    style.Border = MultiSelectStyles.TagEditor.Common.Border;
    style.BorderBrush = theStyle.BorderBrush;
    style.BackBrushProvider = theStyle.BackBrushProvider;
    if (displayElement.IsHot)
    {
      style.BackBrushProvider = theStyle.Hot.BackBrushProvider;
      if (displayElement.IsPressed)
      {
        style.BackBrushProvider = theStyle.HotPressed.BackBrushProvider;
      }
      return true;
    }
    else
    {
      if (displayElement.IsPressed)
      {
        style.BackBrushProvider = theStyle.Pressed.BackBrushProvider;
      }
      if (!this.Enabled)
      {
        style.BackBrushProvider = theStyle.Disabled.BackBrushProvider;
      }
    }
    return true;
  }

  /// <summary>
  /// Reapplies the theme's border, corners and padding to the panel and the drop-down style to the
  /// button. A borderless panel is cleared again afterwards, since the theme border just written
  /// would otherwise show.
  /// </summary>
  internal void OnThemeChanged()
  {
    this.Style.Border = MultiSelectStyles.TagEditor.Common.Border;
    this.Style.Corners = MultiSelectStyles.TagEditor.Common.Corners;
    this.Style.Padding = MultiSelectStyles.TagEditor.Common.Padding;

    _ddBtnHost?.ApplyDropDownStyle();
    
    if (_borderless)
    {
      SetBorderless();
    }
    _tagsDisplay.ClearStyleCorners();
    this.SetDirty(true);
  }

  private bool _borderless;
  internal void SetBorderless()
  {
    _borderless = true;
    this.Style.Border = Thickness.Empty;
    this.Style.Hot.Border = Thickness.Empty;
    this.Style.Disabled.Border = Thickness.Empty;

    _ddBtnHost.ClearBorders();
  }

  /// <summary>
  /// Restores each of the three borders from the theme's common TagEditor style, the reverse of
  /// SetBorderless.
  /// </summary>
  internal void UnsetBorderless()
  {
    _borderless = false;
    this.Style.Border = MultiSelectStyles.TagEditor.Common.Border;
    this.Style.Hot.Border = MultiSelectStyles.TagEditor.Common.Hot.Border;
    this.Style.Disabled.Border = MultiSelectStyles.TagEditor.Common.Disabled.Border;

    _ddBtnHost.CopyBorders();
  }

  /// <summary>
  /// Only items turning selected are passed on, with their position in the owner; a deselection
  /// does nothing here.
  /// </summary>
  private void OnNodeSelected(object sender, C1CheckListEventArgs e)
  {
    if (e.Item.Selected)
    {
      var idx = _owner.IndexOfItem(e.Item);
      OnDataSelected(e.Item, idx);
    }
  }

  private void BindSelectedDisplayString(object binding, string displayMemberPath)
  {
    _tagsDisplay.TagEditor.BindingInfo.DisplayMemberPath = displayMemberPath;
    _tagsDisplay.TagEditor.BindingInfo.DataSource = binding;
  }

  private void OnDataAdded(C1CheckListItem item)
  {
    _tagsDisplay.AddTag(item);
  }

  private void OnDataRemoved(C1CheckListItem item)
  {
    _tagsDisplay.RemoveTag(item);
  }

  /// <summary>
  /// A Reset carries no item lists, so the tags are rebuilt from the owner's whole
  /// SelectedItemsArray.
  /// </summary>
  private void OnDataReset(C1CheckListItem[] items)
  {
    _tagsDisplay.AddTags(items);
  }

  private void OnDataSelected(C1CheckListItem item, int index)
  {
    _tagsDisplay.SetTagValue(item, index);      
  }

  /// <summary>
  /// Without AutoSize the layout does not read the editor's size, so a size change needs no new
  /// layout.
  /// </summary>
  private void TagEditorInner_SizeChanged(object sender, EventArgs e)
  {
    if (this.AutoSize)
    {
      // set RowPanel to dirty, make sure it takes the new size of tags inner.
      this.SetDirty(true);
      this.Layout();
    }
  }

  private void TextBoxInner_TextChanged(object sender, EventArgs e)
  {
    var parent = this.HostControl.Parent as C1MultiSelect;
    if (parent != null)
    {
      parent.OnTagEditorTextChanged(e);
    }
  }

  #region Redirect properties change 
  private void SetDisplayMode(DisplayMode displayMode)
  {
    _tagsDisplay.SetDisplayMode(displayMode);
  }

  private void SetHeaderFormat(string headerFormat)
  {
    _tagsDisplay.SetHeaderFormat(headerFormat);
  }

  private void SetMaxHeaderItems(int maxHeaderItems)
  {
    _tagsDisplay.SetMaxHeaderItems(maxHeaderItems);
  }

  private void SetPlaceholder(string placeholder)
  {
    _tagsDisplay.SetPlaceholder(placeholder);
  }

  private void SetTagsSeperator(string sep)
  {
    _tagsDisplay.SetSeparator(sep);
  }

  private void SetShowDropDownButton(bool show)
  {
    _ddBtnHost.Visible = show;
  }

  private void SetTagShowRemoveButton(bool show)
  {
    _tagsDisplay.SetShowRemoveButton(show);
  }

  private void SetTagWrap(bool wrap)
  {
    _tagsDisplay.SetTagWrap(wrap);
  }
  #endregion

  /// <summary>
  /// Add and Remove are applied item by item, Reset rebuilds from the owner, and Replace and Move
  /// change nothing here. The foreach casts each item to C1CheckListItem, so an item of another
  /// type throws InvalidCastException.
  /// </summary>
  private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add:
        foreach (C1CheckListItem c in e.NewItems)
        {
          OnDataAdded(c);
        }
        break;
      case NotifyCollectionChangedAction.Remove:
        foreach (C1CheckListItem c in e.OldItems)
        {
          OnDataRemoved(c);
        }
        break;
      case NotifyCollectionChangedAction.Reset:
        OnDataReset(_owner.SelectedItemsArray);
        break;
    }
  }

  /// <summary>
  /// Names are matched exactly, values are read back from the owner rather than from the event, and
  /// unlisted names are ignored.
  /// </summary>
  private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    switch (e.PropertyName)
    {
      case "ReadOnly":
        _tagsDisplay.SetReadOnly(_owner.ReadOnly);
        break;
      case "DisplayMode":
        SetDisplayMode(_owner.DisplayMode);
        break;
      case "HeaderFormat":
        SetHeaderFormat(_owner.HeaderFormat);
        break;
      case "MaxHeaderItems":
        SetMaxHeaderItems(_owner.MaxHeaderItems);
        break;
      case "Placeholder":
        SetPlaceholder(_owner.Placeholder);
        break;
      case "ShowDropDownButton":
        SetShowDropDownButton(_owner.ShowDropDownButton);
        break;
      case "Separator":
        SetTagsSeperator(_owner.Separator);
        break;
      case "ShowRemoveButton":
        SetTagShowRemoveButton(_owner.ShowRemoveButton);
        break;
      case "TagWrap":
        SetTagWrap(_owner.TagWrap);
        break;
      case "TagsMemberPath":
      case "TagsDataSource":
        BindSelectedDisplayString(_owner.TagsDataSource, _owner.TagsMemberPath);
        break;
    }
  }

  private void TagsDisplayElement_SearchFilterChanged(object sender, TagCancelArgs e)
  {
    _owner.HandleAutoComplete(e);
  }
}
