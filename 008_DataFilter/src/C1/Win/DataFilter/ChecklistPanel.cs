/*
 * Builds the checklist part of a data filter UI: a panel of checkable item rows, a scroll
 * container that limits their height, a themed search box, and elements for editing dates.
 * ChecklistPanel.LoadItems creates one ChecklistItemElement per filter item and forwards their
 * toggles as SelectionChanged. Text filtering compares lowercase substrings and hides rows past a
 * count cap unless ShowAll is set; layout then arranges the visible rows in one or more columns,
 * mirrored for right-to-left. Each row pushes its check state into its ChecklistItem and follows
 * that item's PropertyChanged back. DateTimeTextBox edits a date segment by segment through a
 * DateSegmentList bound to a DateValueModel, and writes the date to its DateEditorBase on focus
 * loss, or on Enter once input has started.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;
using C1.Win.Themes;
using C1.DataFilter;
using C1.Framework;
using System.Drawing;

namespace C1.Win.DataFilter
{
  /// <summary>
  /// Every child must be a ChecklistItemElement, because ApplyTheme, the filtering code and
  /// CountMatching cast each child to that type.
  /// </summary>
  internal class ChecklistPanel : BasePanel
  {
    #region Constructor
    public ChecklistPanel()
    {

    }
    #endregion

    #region Properties
    /// <summary>
    /// Current search text, lowercased in the current culture; null or empty means no text filter
    /// is applied.
    /// </summary>
    private String _filterText;
    /// <summary>
    /// Cap on how many matching rows are shown while ShowAll is false; set on each LoadItems call.
    /// </summary>
    private int _maxVisibleItems;
    private int _visibleCount;
    private bool _isLocked;
    private bool _multiColumn;
    private bool _showAll;
    /// <summary>
    /// Changing the value marks the panel dirty, so the next layout recomputes the column count;
    /// assigning the same value does nothing.
    /// </summary>
    public bool MultiColumn
    {
      get
      {
        return _multiColumn;
      }
      set
      {
        if ( _multiColumn != value )
        {
          _multiColumn = value;
          SetDirty( true );
        }
      }
    }

    /// <summary>
    /// Read by each row's UseAlternateGlyphs; a change marks the panel dirty so rows are laid out
    /// and drawn again.
    /// </summary>
    public bool IsLocked
    {
      get
      {
        return _isLocked;
      }
      set
      {
        if ( _isLocked != value )
        {
          _isLocked = value;
          SetDirty( true );
        }
      }
    }

    /// <summary>
    /// Only changed through SetShowAll, which also reapplies the visible filter.
    /// </summary>
    public bool ShowAll
    {
      get
      {
        return _showAll;
      }
      private set
      {
        _showAll = value;
      }
    }

    /// <summary>
    /// Set from Layout; VisibleCountChanged fires only when the count really changes.
    /// </summary>
    public int VisibleCount
    {
      get
      {
        return _visibleCount;
      }
      private set
      {
        if ( value != _visibleCount )
        {
          _visibleCount = value;
          OnVisibleCountChanged();
        }
      }
    }
    #endregion

    #region Public Methods
    public void ApplyTheme( DataFilterTheme theme )
    {
      foreach ( ChecklistItemElement item in Children )
      {
        item.ApplyStyle( theme );
      }
    }

    /// <summary>
    /// The text is lowercased once here, and ApplyVisibleFilter lowercases each row's text, so
    /// matching ignores case: "Ab" matches a row showing "CAB", because "cab" contains "ab".
    /// </summary>
    internal void SetFilterText( String text )
    {
      _filterText = text == null ? null : text.ToLower( System.Globalization.CultureInfo.CurrentCulture );
      ApplyVisibleFilter();
    }

    /// <summary>
    /// Walks the rows in order, and count holds only rows already made visible, so the cap keeps
    /// the first matching rows. With a cap of 3 and filter "a", rows a1, b, a2, a3, a4 leave a1,
    /// a2, a3 visible and b, a4 hidden.
    /// </summary>
    private void ApplyVisibleFilter()
    {
      int count = 0;
      for ( int i = 0; i < Children.Count; i++ )
      {
        String itemString = ( ( ChecklistItemElement )Children[ i ] ).DisplayText == null ? null : ( ( ChecklistItemElement )Children[ i ] ).DisplayText.ToLower( System.Globalization.CultureInfo.CurrentCulture );
        // Once count reaches the cap without ShowAll, the && short-circuits and the text test is
        // not evaluated for that row.
        Children[ i ].Visible = ( ShowAll || count < _maxVisibleItems ) && ( String.IsNullOrEmpty( _filterText ) || itemString.Contains( _filterText ) );
        if ( Children[ i ].Visible )
          count++;
      }
    }

    /// <summary>
    /// Same text test as ApplyVisibleFilter but without the count cap, so it returns how many rows
    /// would show with ShowAll set.
    /// </summary>
    public int CountMatching()
    {
      int count = 0;
      for ( int i = 0; i < Children.Count; i++ )
      {
        String itemString = ( ( ChecklistItemElement )Children[ i ] ).DisplayText == null ? null : ( ( ChecklistItemElement )Children[ i ] ).DisplayText.ToLower( System.Globalization.CultureInfo.CurrentCulture );
        if ( String.IsNullOrEmpty( _filterText ) || itemString.Contains( _filterText ) )
          count++;
      }
      return count;
    }


    internal void ClearFilter()
    {
      // An empty string, like null, counts as no filter for the IsNullOrEmpty checks.
      _filterText = String.Empty;
      ApplyVisibleFilter();
    }

    /// <summary>
    /// Replaces every row with fresh elements for the filter's items, then reapplies visibility and
    /// the theme; visibleItemCount becomes the cap used by ApplyVisibleFilter.
    /// </summary>
    internal void LoadItems( ChecklistFilter filter, int visibleItemCount )
    {
      _maxVisibleItems = visibleItemCount;
      ChecklistItemElement item;
      // prepare for clearing:
      //   note that it affects filter calculation - we want to avoid it. The 
      //   easiest thing is to avoid subscription of item responses.
      foreach ( ChecklistItemElement currentItem in Children )
      {
        currentItem.Toggled -= OnItemToggled;
        // Clearing Item removes the old element's PropertyChanged subscription on its
        // ChecklistItem, so discarded rows stop following model changes.
        currentItem.Item = null;
      }
      Children.Clear();
      foreach ( ChecklistItem filterItem in filter.Items )
      {
        Children.Add( item = new ChecklistItemElement( this, filter, filterItem ) );
        // Toggled is subscribed only after the constructor has set the row's initial check state,
        // so building rows reaches no OnItemToggled handler.
        item.Toggled += OnItemToggled;
      }

      // Visibility is applied after all rows exist, because the count cap depends on row order.
      ApplyVisibleFilter();
      // The theme comes from an enclosing DataFilterPanel; if the panel has no such parent yet,
      // rows keep their default styles until ApplyTheme is called.
      Element parent = GetParentOfType( typeof( DataFilterPanel ) );
      if ( parent != null )
      {
        DataFilterTheme theme = ( ( DataFilterPanel )parent ).Theme;
        ApplyTheme( theme );
      }
    }

    /// <summary>
    /// Reapplies the filter at once, so switching ShowAll on reveals matching rows beyond the cap.
    /// </summary>
    internal void SetShowAll( bool showAll )
    {
      ShowAll = showAll;
      ApplyVisibleFilter();
    }

    /// <summary>
    /// Refreshes each row's right-hand summary text from the filter's FilterSummary.
    /// </summary>
    public void UpdateSummaries()
    {
      foreach ( ChecklistItemElement currentItem in Children )
      {
        currentItem.UpdateSummary();
      }
    }
    #endregion

    #region SelectionChanged event
    /// <summary>
    /// Turns any row toggle into a single panel SelectionChanged, unless ignoreNextSelectionChange
    /// is set.
    /// </summary>
    void OnItemToggled( object sender, EventArgs e )
    {
      if ( ignoreNextSelectionChange )
        return;
      OnSelectionChanged();
    }

    public event EventHandler SelectionChanged;

    private void OnSelectionChanged()
    {
      SelectionChanged?.Invoke( this, EventArgs.Empty );
    }
    #endregion

    #region VisibleCountChanged
    /// <summary>
    /// When true, OnItemToggled drops row toggles instead of raising SelectionChanged.
    /// </summary>
    bool ignoreNextSelectionChange;

    public event EventHandler VisibleCountChanged;

    private void OnVisibleCountChanged()
    {
      VisibleCountChanged?.Invoke( this, EventArgs.Empty );
    }
    #endregion

    #region Layouting
    /// <summary>
    /// Layout is skipped while the panel is clean; after the base layout, the visible rows are
    /// counted to update VisibleCount.
    /// </summary>
    public override void Layout( Graphics g )
    {
      if ( IsDirty )
      {
        base.Layout( g );
        VisibleCount = Children.ToArray().Count<Object>( x => ( ( Element )x ).IsVisible );
      }
    }

    /// <summary>
    /// Measures visible rows, chooses a column count, then places rows top to bottom and moves to
    /// the next column once a column holds rowCount rows. Inside an ItemListScrollPanel, the scroll
    /// panel's content bounds are used, and the available width excludes the vertical bar's border
    /// and, when shown, the bar itself.
    /// </summary>
    protected override void LayoutChildren( Graphics g )
    {
      if ( IsDirty )
      {
        bool rtl = base.RightToLeft;
        Rectangle bounds = ContentBounds;
        int maxWidth = 0;
        ItemListScrollPanel list = ( ItemListScrollPanel )GetParentOfType( typeof( ItemListScrollPanel ) );
        if ( list != null )
        {
          bounds = list.ContentBounds;
          ScrollBarElement bar = list.ScrollBarVertical;
          maxWidth = bounds.Width - bar.Style.Border.Width;
          // In right-to-left mode the bounds are also narrowed by a visible bar, which moves the
          // right-most column's start left by the bar width.
          if ( rtl && bar.IsVisible )
            bounds.Width -= bar.Width;
          if ( bar.IsVisible )
            maxWidth -= bar.Width;
        }
        Point position = bounds.Location;
        position.Y += this.RenderStyle.Margins.Top + this.RenderStyle.Padding.Top;

        Style style = this.RenderStyle;
        int hSpace = style.ChildSpacing.Width;
        int vSpace = style.ChildSpacing.Height;
        int columnCount = 1;
        int visibleCount = 0;
        int colMaxContentWidth = 0;
        // measure total width:
        foreach ( Element child in Children )
        {
          if ( child.Visible )
          {
            visibleCount++;
            // Resets the width the single-column pass stores on the row's third child, so the
            // measurement does not start from an earlier stretched value.
            child.Children[ 2 ].Width = -1;
            child.Layout( g );
            colMaxContentWidth = Math.Max( colMaxContentWidth, child.Width );
          }
        }
        // Column width is the widest visible row plus horizontal spacing, and maxWidth is raised
        // to at least that, so a single column never gets narrower than its widest row.
        int colWidth = colMaxContentWidth + hSpace;
        if ( colWidth > maxWidth )
          maxWidth = colWidth;

        // calc columns count.
        if ( MultiColumn && colMaxContentWidth > 0 )
          columnCount = bounds.Width / colWidth;
        // Bounds narrower than one column divide to 0, so at least one column is always used.
        if ( columnCount == 0 )
          columnCount++;

        // With one column, each row's third child is stretched so the row fills maxWidth: a
        // 120-wide row whose third child is 80 has an offset of 40, so with maxWidth 300 the child
        // becomes 260 and the row 300.
        if ( columnCount == 1 )
        {
          foreach ( Element child in Children )
          {
            if ( child.Visible )
            {
              int offset = child.Width - child.Children[ 2 ].Width;
              child.Children[ 2 ].Width = maxWidth - offset;
              child.Layout( g );
            }
          }
        }

        // Rows per column, rounded up: 7 visible rows in 3 columns give 3 rows, filled as 3, 3 and
        // 1.
        int rowCount = ( int )Math.Ceiling( ( double )visibleCount / columnCount );
        int vCount = 0;

        if ( !rtl )
        {
          // Standard LTR layout
          foreach ( Element child in Children )
          {
            if ( child.Visible )
            {
              child.Layout( g ); // need for correct Height value.
              // A full column moves placement one column width to the right and back to the top
              // edge, which is the bounds top plus margin and padding.
              if ( vCount >= rowCount )
              {
                position.X += colWidth;
                position.Y = bounds.Location.Y + this.RenderStyle.Margins.Top + this.RenderStyle.Padding.Top;
                vCount = 0;
              }
              child.Location = position;
              position.Y += vSpace + child.Height;
              vCount++;
            }
          }
        }
        else
        {
          // RTL layout.
          // always "sticked" to "right" side (that's why we use "+=" logic at first and "-=" later).
          position.X += bounds.Width - colWidth;
          // Tracks the left-most row position, which AutoWidth uses to shift the whole block.
          int minX = position.X;
          foreach ( Element child in Children )
          {
            if ( child.Visible )
            {
              child.Layout( g ); // need for correct Height value.
              if ( vCount >= rowCount )
              {
                position.X -= colWidth;
                position.Y = bounds.Location.Y + this.RenderStyle.Margins.Top + this.RenderStyle.Padding.Top;
                vCount = 0;
              }
              // Right-aligns each row inside its column: a 100-wide row in a 150-wide column sits
              // 50 in from the column's left edge.
              Point eLocation = new Point( position.X + ( colWidth - child.Width ), position.Y );
              child.Location = eLocation;
              if ( child.Location.X < minX )  // the left-most one mast define total panel width.
                minX = child.Location.X;
              position.Y += vSpace + child.Height;
              vCount++;
            }
          }

          // auto-width support:
          if ( AutoWidth )
          {
            // Shifts all visible rows so the left-most one lands on bounds.X; with bounds.X of 0
            // and minX of 150, every row moves 150 to the left.
            int xOffset = bounds.X - minX;
            if ( xOffset != 0 )
            {
              foreach ( Element child in Children )
              {
                if ( child.Visible )
                {
                  child.Location = new Point( child.Left + xOffset, child.Top );
                }
              }
            }
          }
        }
      }
    }
    #endregion


  }

  /// <summary>
  /// A checkable row bound to one ChecklistItem, with the item's display value docked left and the
  /// filter summary docked right; check state flows to the item through SetSelected and back from
  /// its PropertyChanged event.
  /// </summary>
  internal class ChecklistItemElement : GlyphCheckElement
  {
    TextElement textElement, summaryElement;
    ChecklistPanel panel;
    ChecklistItem _item;
    C1.Win.DataFilter.ChecklistFilter _dataFilter;

    /// <summary>
    /// Gives each text part its own new Style, so ApplyStyle can set their margins without
    /// affecting shared styles; Children[0] of the DockPanel order is text, then summary.
    /// </summary>
    public ChecklistItemElement( ChecklistPanel panel )
    {
      this.panel = panel;
      DockPanel dp = new DockPanel();
      textElement = new TextElement();
      textElement.Style = new C1.Framework.Style();
      dp.AddChild( textElement, System.Windows.Forms.DockStyle.Left );

      summaryElement = new TextElement();
      summaryElement.Style = new C1.Framework.Style();
      dp.AddChild( summaryElement, System.Windows.Forms.DockStyle.Right );

      Children.Add( dp );
      HitTestable = true;
      Focusable = true;
    }

    #region Constructor
    public ChecklistItemElement( ChecklistPanel panel, C1.Win.DataFilter.ChecklistFilter d, ChecklistItem item ) : this( panel )
    {
      // _dataFilter must be set before Item, because the Item setter calls UpdateSummary, which
      // reads _dataFilter.FilterSummary.
      _dataFilter = d;
      Item = item;
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// The label text that ChecklistPanel matches the search text against.
    /// </summary>
    public String DisplayText
    {
      get { return textElement.Text; }
    }

    public ChecklistItem Item
    {
      get
      {
        return _item;
      }
      // Unsubscribes from the previous item before switching. A null value only detaches: the
      // label text and check state keep their last values.
      set
      {
        if ( _item != null )
          _item.PropertyChanged -= OnItemPropertyChanged;
        _item = value;
        if ( _item != null )
        {
          textElement.Text = this.Item.DisplayValue;
          Checked = this.Item.Selected;
          UpdateSummary();
          _item.PropertyChanged += OnItemPropertyChanged;
        }
      }
    }
    #endregion

    #region Item change handling
    /// <summary>
    /// Does nothing without an item; otherwise asks the filter's FilterSummary for this item's
    /// ItemInfo text.
    /// </summary>
    public void UpdateSummary()
    {
      if ( Item != null )
        summaryElement.Text = _dataFilter.FilterSummary.GetText( Item.ItemInfo );
    }

    void OnItemPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      switch ( e.PropertyName )
      {
        case "DisplayValue":
          this.Text = this.Item.DisplayValue;
          break;
        // Keeps the check box in step when the model's Selected value changes elsewhere.
        case "Selected":
          base.Checked = Item.Selected;
          break;
      }
    }
    #endregion

    #region Behavior
    /// <summary>
    /// Alternate glyphs are used only when the row belongs to a panel that is not locked.
    /// </summary>
    public override bool UseAlternateGlyphs
    {
      get
      {
        return panel != null && !panel.IsLocked;
      }
    }
    #endregion

    #region DataFilterStyle theme
    /// <summary>
    /// Applies the theme first, then widens the row's horizontal margin by 2 and sets a 2-pixel gap
    /// before the label and a 10-pixel gap before the summary.
    /// </summary>
    public override void ApplyStyle( BaseStyle theme )
    {
      DataFilterTheme customTheme = theme as DataFilterTheme;
      base.ApplyStyle( customTheme );

      Style.Margins = new Thickness( Style.Margins.Width + 2, Style.Margins.Height );
      textElement.Style.Margins = new Thickness( 2, 0, 0, 0 );
      textElement.Style.FontPadding = true;
      summaryElement.Style.Margins = new Thickness( 10, 0, 0, 0 );
      summaryElement.Style.FontPadding = true;
    }
    #endregion

    /// <summary>
    /// While the panel is unlocked, clicking a checked row does not pass the click on, so such a
    /// click does not uncheck it; a locked panel passes every click to the base behavior.
    /// </summary>
    protected override void OnClick()
    {
      if ( !Checked || !UseAlternateGlyphs )
        base.OnClick();
    }

    /// <summary>
    /// We change value in our object model. The data filter will detect this
    /// change by subscription to PropertyChanged event of value. That way we do not
    /// hae to change underlined model directly.
    /// </summary>
    protected override void OnCheckedChanged()
    {
      // Rows detached by LoadItems have no item, so there is nothing to update.
      if ( Item != null )
      {
        Item.SetSelected( Checked, true );
      }
      base.OnCheckedChanged();
    }

    /// <summary>
    /// Builds tooltip text on demand by raising BeforeTooltipShow on the enclosing DataFilterPanel
    /// with the host's filter and the item's value; a handler may cancel, giving an empty tip, or
    /// supply the text. Both parent elements must exist when an item is set.
    /// </summary>
    public override string ToolTipText
    {
      get
      {
        if ( Item != null )
        {
          DataFilterPanel builder = ( DataFilterPanel )GetParentOfType( typeof( DataFilterPanel ) );
          BeforeTooltipShowEventArgs args = new BeforeTooltipShowEventArgs( ( ( ChecklistFilterHost )GetParentOfType( typeof( ChecklistFilterHost ) ) ).Filter, Item.Value );
          builder.OnBeforeTooltipShow( args );
          if ( args.Cancel )
            return String.Empty;

          return args.ToolTip;
        }
        return String.Empty;
      }
    }
  }

  #region SearchToggle panel class.
  /// <summary>
  /// Scroll container for the checklist whose height follows its content up to MinHeight.
  /// </summary>
  internal class ItemListScrollPanel : ScrollBarPanel
  {
    /// <summary>
    /// Default height limit of 200.
    /// </summary>
    private int _minHeight = 200;

    public ItemListScrollPanel()
    {
      // make sure we can scroll it with the wheel.
      ScrollablePanel.HitTestable = true;
    }

    public int MinHeight
    {
      get
      {
        return _minHeight;
      }
      set
      {
        _minHeight = value;
      }
    }

    /// <summary>
    /// Lays out the scrollable content first so its size is current, sets the height from it, then
    /// lays out again so the scroll bars match the new height. Content 350 high gives a height of
    /// 200 with scrolling; content 120 high with a visible 17-high horizontal bar gives 137.
    /// </summary>
    public override void Layout( System.Drawing.Graphics g )
    {
      if ( IsDirty )
      {
        ScrollablePanel.Layout( g ); // scroll view does not change it's size even though scroll button changes.
        base.Layout( g );
        Size ownerSize = ContentElement.Size;
        if ( ownerSize.Height > MinHeight )
        {
          Height = MinHeight;
        }
        else
        {
          Height = ownerSize.Height;
          //refine size considering horizontal items...
          ScrollBarElement sb = ScrollBarHorizontal;
          if ( sb.IsVisible )
            Height += sb.Height;
        }
        base.Layout( g );
      }
    }

    public void ApplyTheme( DataFilterTheme theme )
    {
      theme.ScrollBar.ApplyToBar( this );
      // Marks the panel dirty so the themed bars are applied at the next layout.
      SetDirty( true );
    }
  }
  #endregion

  #region Search box element.
  /// <summary>
  /// Search field whose look switches between normal, hot, pressed, hot-pressed and focused styles;
  /// ApplyTheme must run before UpdateStyle handles the "SearchEditor" style, since UpdateStyle
  /// reads the state styles without null checks.
  /// </summary>
  internal class SearchTextBox : TextBoxElement
  {
    C1.Framework.Style _editorStyle, _editorHotStyle, _editorSelStyle, _editorHotSelStyle, _editorBorderStyle;

    public SearchTextBox()
    {
      Focusable = true;
      HitTestable = true;
    }

    public event EventHandler TextChanged;

    /// <summary>
    /// Runs the base handling first, then raises this element's own TextChanged with the same
    /// arguments.
    /// </summary>
    public override void OnTextChanged( EventArgs e )
    {
      base.OnTextChanged( e );
      TextChanged?.Invoke( this, e );
    }

    protected override System.Windows.Forms.TextBox CreateTextBoxControl()
    {
      return new EditorTextBox();
    }

    /// <summary>
    /// Scrolls the host view so the box is visible, then moves input focus to the inner TextBox
    /// control; HostControl must be an XView.
    /// </summary>
    public override void OnGotFocus( EventArgs e )
    {
      base.OnGotFocus( e );
      ( ( XView )HostControl ).ScrollIntoView( this );
      Control.Focus();
    }

    /// <summary>
    /// Starts from the normal editor look, then lets the first matching state override part of it,
    /// in the order focused, hot and pressed, pressed, hot. Every "SearchEditor" request returns
    /// true, so the base class never handles it.
    /// </summary>
    protected override bool UpdateStyle( DynamicStyle style, Element source )
    {
      if ( style.Name == "SearchEditor" )
      {
        style.BackBrushProvider = _editorStyle.BackBrushProvider;
        style.BorderBrush = _editorStyle.BorderBrush;
        style.Border = _editorStyle.Border;
        style.ForeColor = _editorStyle.ForeColor;
        // Focus only replaces the border, keeping the normal back and fore colors; the focus style
        // exists only when ApplyTheme found ShowFocusBorder false.
        if ( _editorBorderStyle != null && TextBox != null && TextBox.IsHandleCreated && TextBox.Focused )
        {
          style.BorderBrush = _editorBorderStyle.BorderBrush;
          style.Border = _editorBorderStyle.Border;
          return true;
        }
        if ( IsPressed && IsHot )
        {
          style.BackBrushProvider = _editorHotSelStyle.BackBrushProvider;
          style.BorderBrush = _editorHotSelStyle.BorderBrush;
          style.ForeColor = _editorHotSelStyle.ForeColor;
          return true;
        }
        if ( IsPressed )
        {
          style.BackBrushProvider = _editorSelStyle.BackBrushProvider;
          style.BorderBrush = _editorSelStyle.BorderBrush;
          style.ForeColor = _editorSelStyle.ForeColor;
          return true;
        }
        if ( IsHot )
        {
          style.BackBrushProvider = _editorHotStyle.BackBrushProvider;
          style.BorderBrush = _editorHotStyle.BorderBrush;
          style.ForeColor = _editorHotStyle.ForeColor;
          return true;
        }
        return true;
      }
      return base.UpdateStyle( style, source );
    }

    public void ApplyTheme( DataFilterTheme theme )
    {
      // A new Style gets this name, which is the one UpdateStyle looks for; an existing Style
      // keeps its name and is only re-themed.
      String styleName = "SearchEditor";
      if ( Style == null )
      {
        // Use hardcoded search style merged with theme style
        Style = new C1.Framework.Style( this ) { WordWrap = false, Name = styleName };
      }
      theme.Editor.ApplyToStyle( Style );

      // State styles are created once and then re-themed in place on later calls.
      if ( _editorStyle == null )
      {
        _editorStyle = new C1.Framework.Style();
      }
      theme.Editor.ApplyToStyle( _editorStyle );

      if ( _editorHotStyle == null )
      {
        _editorHotStyle = new C1.Framework.Style();
      }
      theme.Editor.Hot.ApplyToStyle( _editorHotStyle );

      if ( _editorSelStyle == null )
      {
        _editorSelStyle = new C1.Framework.Style();
      }
      theme.Editor.Selected.ApplyToStyle( _editorSelStyle );

      if ( _editorHotSelStyle == null )
      {
        _editorHotSelStyle = new C1.Framework.Style();
      }
      theme.Editor.HotSelected.ApplyToStyle( _editorHotSelStyle );

      // With ShowFocusBorder false, a 2-wide border in FocusBorderColor is prepared for the
      // focused state; with it true, the focus style is dropped and UpdateStyle skips that branch.
      if ( !theme.ShowFocusBorder )
      {
        if ( _editorBorderStyle == null )
          _editorBorderStyle = new C1.Framework.Style();

        _editorBorderStyle.BorderColor = theme.FocusBorderColor;
        _editorBorderStyle.Border = ( Thickness )2;
      }
      else
        _editorBorderStyle = null;

      SetDirty( true );
    }
  }
  #endregion

  #region Value editor class to mix-in IValueEditor interface support.
  /// <summary>
  /// Date picker element exposed through IValueEditor; its theme, calendar settings and drop-down
  /// arrow image come from the enclosing FilterEditorHost.
  /// </summary>
  internal class DateFilterEditor : DateEditorBase, IValueEditor, IDropDownValueEditor
  {
    public DateFilterEditor() : base( "" )
    {
    }

    protected FilterEditorTheme EditorTheme
    {
      get { return ( ( FilterEditorHost )GetParentOfType( typeof( FilterEditorHost ) ) ).Theme; }
    }

    #region IValueEditor Members

    /// <summary>
    /// Reads and writes SelectedDate; any non-DateTime value, null included, sets the current date
    /// and time.
    /// </summary>
    object IValueEditor.Value
    {
      get { return SelectedDate; }
      set
      {
        if ( value is DateTime )
        {
          SelectedDate = ( DateTime )value;
        }
        else
        {
          SelectedDate = DateTime.Now;
        }
      }
    }

    bool IValueEditor.Enabled
    {
      get { return Enabled; }
      set { Enabled = value; }
    }
    #endregion

    /// <summary>
    /// Arrow colors are worked out on every call but used only for the "DropDownButton" style,
    /// whose image is drawn by the host.
    /// </summary>
    protected override bool UpdateStyle( DynamicStyle style, Element source )
    {
      Color backColor, borderColor, foreColor;

      GetArrowColors( source, out backColor, out borderColor, out foreColor );

      if ( style.Name == "DropDownButton" )
      {
        FilterEditorHost owner = ( FilterEditorHost )GetParentOfType( typeof( FilterEditorHost ) );
        style.BackImage = owner.GetImage( Glyphs.SpinArrowDown, backColor, borderColor, foreColor, GlyphSize.Small );

        return true;
      }
      return base.UpdateStyle( style, source );
    }

    /// <summary>
    /// Picks the arrow style by state, with pressed taking precedence over hot.
    /// </summary>
    private void GetArrowColors( Element source, out Color backColor, out Color borderColor, out Color foreColor )
    {
      C1.Framework.Style st;
      if ( source.IsPressed )
        st = EditorTheme.Editor.Arrow.Pressed.GetStyle();
      else if ( source.IsHot )
        st = EditorTheme.Editor.Arrow.Hot.GetStyle();
      else
        st = EditorTheme.Editor.Arrow.GetStyle();

      backColor = st.BackColor;
      borderColor = st.BorderColor;
      foreColor = st.ForeColor;
    }
    #region Theme support

    /// <summary>
    /// Each state style first receives the full editor style and then its state overlay, so
    /// properties a state does not set fall back to the normal editor values; missing state styles
    /// are created on demand.
    /// </summary>
    public void ApplyStyle( FilterEditorTheme customTheme )
    {
      customTheme.Editor.ApplyToStyle( Style );

      if ( Style.Hot == null )
        Style.Hot = new C1.Framework.Style();
      customTheme.Editor.ApplyToStyle( Style.Hot );
      customTheme.Editor.Hot.ApplyToStyle( Style.Hot );

      if ( Style.Pressed == null )
        Style.Pressed = new C1.Framework.Style();
      customTheme.Editor.ApplyToStyle( Style.Pressed );
      customTheme.Editor.Selected.ApplyToStyle( Style.Pressed );

      if ( Style.HotPressed == null )
        Style.HotPressed = new C1.Framework.Style();
      customTheme.Editor.ApplyToStyle( Style.HotPressed );
      customTheme.Editor.HotSelected.ApplyToStyle( Style.HotPressed );

      if ( Style.Disabled == null )
        Style.Disabled = new C1.Framework.Style();
      customTheme.Editor.ApplyToStyle( Style.Disabled );
      customTheme.Editor.Disabled.ApplyToStyle( Style.Disabled );
      base.ApplyStyle( customTheme );
    }

    /// <summary>
    /// The cast requires a FilterEditorTheme; any other BaseStyle throws InvalidCastException.
    /// </summary>
    public override void ApplyStyle( BaseStyle theme )
    {
      ApplyStyle( ( FilterEditorTheme )theme );
    }
    #endregion

    #region Methods
    /// <summary>
    /// Re-themes the calendar just before it opens, so it follows the host's current theme.
    /// </summary>
    protected override void OnBeforeShowCalendar()
    {
      this.ApplyTheme( EditorTheme.GetThemeProvider() );
    }

    protected override C1.DataFilter.CalendarSettings GetCalendarSettings()
    {
      return ( ( FilterEditorHost )GetParentOfType( typeof( FilterEditorHost ) ) ).GetCalendarSettings();
    }

    /// <summary>
    /// No upper or lower limit is placed on selectable dates.
    /// </summary>
    protected override System.DateTime GetMaxDate()
    {
      return DateTime.MaxValue;
    }

    protected override System.DateTime GetMinDate()
    {
      return DateTime.MinValue;
    }
    #endregion
  }
  #endregion

  #region Simple date editor.
  /// <summary>
  /// Text box that edits a date one segment at a time; _edtSync holds the segments bound to
  /// _editObject, and UpdateDisplay rebuilds the text from them and selects the current segment.
  /// </summary>
  internal class DateTimeTextBox : TextBoxElement
  {
    String _text;
    DateTime _fullDate;
    DateValueModel _editObject;
    DateSegmentList _edtSync;
    bool _shouldRestoreSelection;
    bool _updated;
    DateEditorBase editset;

    public DateTimeTextBox( DateEditorBase editset )
    {
      _text = String.Empty;
      _fullDate = DateTime.Now.Date;

      this.editset = editset;
      Focusable = true;
      HitTestable = true;

      _edtSync = new DateSegmentList();
      // Segment value changes from the list are redrawn through UpdateDisplay.
      _edtSync.ValueChanged += ( s, e ) => { UpdateDisplay(); };
      _editObject = new DateValueModel();
    }

    /// <summary>
    /// Rebinds the segments to the given text when it changes, and always on the first call,
    /// because _updated starts false.
    /// </summary>
    public void SetText( String value )
    {
      if ( _text != value || !_updated )
      {
        _updated = true;
        _text = value;
        _edtSync.Bind( _editObject, _text );
        UpdateDisplay();
      }
    }

    /// <summary>
    /// Keys left unhandled by the base are mapped to segment commands. Enter commits to the owning
    /// editor only after input has started. F4 and Alt+Down open the drop-down without marking the
    /// key handled.
    /// </summary>
    public override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );
      if ( !e.Handled )
      {
        switch ( e.KeyData )
        {
          case Keys.Enter:
            _edtSync.SetBoundOnly( true );
            if ( _editObject.IsInputAreaInit )
              editset.SelectedDate = Value;
            e.Handled = true;
            break;
          case Keys.Control | Keys.A:
            _edtSync.SetBoundOnly( true );
            TextBox.SelectAll();
            e.Handled = true;
            break;
          case Keys.F4:
          case Keys.Alt | Keys.Down:
            editset.IsDropDownOpen = true;
            break;
          case Keys.Up:
            _edtSync.Increment();
            e.Handled = true;
            break;
          case Keys.Down:
            _edtSync.Decrement();
            e.Handled = true;
            break;
          case Keys.Left:
            _edtSync.MoveLeft( true );
            UpdateDisplay();
            e.Handled = true;
            break;
          case Keys.Right:
            _edtSync.MoveRight( true );
            UpdateDisplay();
            e.Handled = true;
            break;
          case Keys.Home:
            _edtSync.SetBoundOnly( true );
            _edtSync.MoveFirst();
            UpdateDisplay();
            e.Handled = true;
            break;
          case Keys.End:
            _edtSync.SetBoundOnly( true );
            _edtSync.MoveLast();
            UpdateDisplay();
            e.Handled = true;
            break;
          default:
            break;
        }
      }
    }

    public override void OnKeyPress( KeyPressEventArgs e )
    {
      base.OnKeyPress( e );
      if ( !e.Handled )
      { // check that commands ( backspace, enter, esc..) remain handled - 
        //    do not give them to controls.
        switch ( e.KeyChar )
        {
          // These characters are swallowed here so they never reach the inner TextBox.
          case ( char )1:
          case ( char )13:
          case ( char )27:
            e.Handled = true;
            return;
        }

        // A printable character first ends a whole-text selection by returning to the first
        // segment, then goes to the current segment. An incomplete valid entry keeps that segment
        // selected, a complete one moves to the next, and a rejected character can still jump
        // ahead when the next segment accepts it as its start.
        if ( e.KeyChar != 3 && !Char.IsControl( e.KeyChar ) )
        {
          if ( _edtSync.AnyBoundSelected )
            _edtSync.MoveFirst();
          if ( !_edtSync.AnyBoundSelected )
          {
            CharProcessType type = _edtSync.ApplyChar( e ); // apply char...
            if ( type == CharProcessType.ValidIncomplete )
            {
              _editObject.IsInputAreaInit = true;
              e.Handled = true;
            }
            else if ( type == CharProcessType.ValidComplete )
            {
              _editObject.IsInputAreaInit = true;
              _edtSync.MoveRight( false ); // force selection of the next field...
              e.Handled = true;
            }
            else
            {
              if ( Char.IsControl( e.KeyChar ) )
              {
                if ( e.KeyChar == 8 ) // backspace char not sent to
                  e.Handled = true;
                return;
              }
              if ( _edtSync.SelectedIndex + 1 < _edtSync.Count )
              {
                if ( _edtSync[ _edtSync.SelectedIndex + 1 ].MatchesNext( e.KeyChar ) )
                {
                  _edtSync.MoveRight( false );
                  e.Handled = true;
                }
              }
            }
          }
          // Redraws after every printable character, whether or not a segment took it.
          UpdateDisplay();
        }
      }
    }

    /// <summary>
    /// A left double-click selects the whole text in bound-only mode, and a single left click
    /// selects the segment at the caret. The restore flag is set for every button, but OnMouseUp
    /// acts only for the left one.
    /// </summary>
    public override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );
      if ( e.Button == MouseButtons.Left )
      {
        if ( e.Clicks > 1 )
        {
          // double click selects all:
          _edtSync.SetBoundOnly( true );
          TextBox.SelectAll();
        }
        else
          _edtSync.SelectRelative( TextBox.SelectionStart );
      }
      _shouldRestoreSelection = true;
    }

    /// <summary>
    /// Redrawing after the left button is released snaps the TextBox's own mouse selection back to
    /// segment boundaries.
    /// </summary>
    public override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );
      if ( _shouldRestoreSelection && e.Button == MouseButtons.Left )
      {
        UpdateDisplay();
      }
      _shouldRestoreSelection = false;
    }

    public override void OnGotFocus( EventArgs e )
    {
      base.OnGotFocus( e );
      ( ( XView )HostControl ).ScrollIntoView( this );
      Control.Focus();
    }

    /// <summary>
    /// Leaving the box always writes the date back; reading Value first commits any partly typed
    /// segment.
    /// </summary>
    public override void OnLostFocus( EventArgs e )
    {
      base.OnLostFocus( e );

      editset.SelectedDate = Value;
    }

    /// <summary>
    /// Positive wheel deltas increment the selected segment and others decrement it; returning true
    /// marks the wheel event as used.
    /// </summary>
    public override bool OnMouseWheel( MouseEventArgs e )
    {
      if ( e.Delta > 0 )
        _edtSync.Increment();
      else
        _edtSync.Decrement();
      return true;
    }

    /// <summary>
    /// Text that does not parse as a date in the current culture makes the owning editor reset the
    /// displayed date to its current SelectedDate; the parsed value itself is not used.
    /// </summary>
    public override void OnTextChanged( EventArgs e )
    {
      base.OnTextChanged( e );
      DateTime value = editset.SelectedDate;
      if ( !DateTime.TryParse( Text, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out value ) )
        editset.SetEditorDate( editset.SelectedDate ); // restore....
    }

    protected override System.Windows.Forms.TextBox CreateTextBoxControl()
    {
      return new EditorTextBox();
    }

    public DateTime Value
    {
      // Pending segment input is committed before the date is read, so a half-typed segment is
      // included.
      get
      {
        _edtSync.CommitInput();
        return _editObject.GetDate();
      }
      set
      {
        // Drops the time of day, leaves whole-text selection mode and redraws the segments for the
        // new date.
        _edtSync.SetBoundOnly( false );
        _fullDate = value.Date;
        _editObject.Set( _fullDate );
        UpdateDisplay();
      }
    }

    /// <summary>
    /// Joins the text of each segment in order. It then selects the current segment's range, or
    /// collapses the selection to the start while the whole text is bound-selected.
    /// </summary>
    void UpdateDisplay()
    {
      StringBuilder sb = new StringBuilder();
      for ( int i = 0; i < _edtSync.Count; i++ )
        _edtSync[ i ].Append( sb );

      Text = sb.ToString();
      if ( !_edtSync.AnyBoundSelected )
        TextBox.Select( _edtSync.SelectStart, _edtSync.SelectLen );
      else
        TextBox.Select( 0, 0 );
    }

    private void OnCalendarValueUpdated( object s, EventArgs e )
    {
      UpdateDisplay();
    }
  }
  #endregion

  #region Popup button element class.
  internal class DropDownButton : ButtonElement
  {
    readonly DateEditorBase editor;
    public DropDownButton( DateEditorBase edit )
    {
      this.editor = edit;
    }

    /// <summary>
    /// Runs the base click handling first, then opens or closes the editor's drop-down.
    /// </summary>
    protected override void OnClick()
    {
      base.OnClick();
      editor.ToggleDropDown();
    }
  }
  #endregion
}
