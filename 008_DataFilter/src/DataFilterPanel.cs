/*
 * Lays out a stack of filter rows, each a header strip above an editor that depends on the
 * filter's type, and keeps the header, the editor's visibility and Filter.Expanded in step.
 * DataFilterPanel holds a caption and a FilterRowList of ChecklistFilterHost rows, and AddFilter
 * wraps each Filter, picks its editor, syncs expansion, themes it and inserts it. FilterHeader
 * paints through UpdateStyle, choosing a style by name and asking the enclosing DataFilterPanel
 * for theme and glyph images. The panel gets these from the FilterHost given to SetHost, so
 * SetHost must run before a theme or an image is requested. Expansion flows both ways: clicks and
 * Space/Enter on a header write Filter.Expanded, and the filter's PropertyChanged writes back to
 * the header. The panel also lists and steps through visible headers for keyboard navigation, and
 * CheckBoxValueEditorElement exposes a glyph check box as an IValueEditor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;
using Framework = C1.Framework;
using Win = C1.Win;
using Styles = C1.Win.DataFilter.Styles;
using Themes = C1.Win.Themes;
using Filter = C1.DataFilter.Filter;
using AutoWidthMode = C1.DataFilter.AutoWidthMode;
using BeforeTooltipShowEventArgs = C1.DataFilter.BeforeTooltipShowEventArgs;

/// <summary>
/// One filter row: the header is added as Children[0] in the constructor and the editor becomes
/// Children[1] through Content. AddFilter uses this host for every filter type, not only
/// checklists.
/// </summary>
internal class ChecklistFilterHost : Framework.ColumnPanel
{
    private FilterHeader _header;
    private Filter _filter;

    /// <summary>
    /// The header starts from the filter's current Expanded, HeaderText and ShowHeader values, and
    /// the PropertyChanged subscription keeps those three in step afterwards.
    /// </summary>
    public ChecklistFilterHost(Filter filter)
    {
        _filter = filter;
        _filter.PropertyChanged += _filter_PropertyChanged;
        _header = new FilterHeader()
        {
            IsExpanded = _filter.Expanded,
            HeaderText = _filter.HeaderText,
            Visible = _filter.ShowHeader
        };

        _header.IsExpandedChanged += _header_ExpandedChanged;
        _header.ClearRequested += _header_ClearClick;

        Children.Add(_header);

        Style = new Framework.Style()
        {
            HorizontalAlignment = Framework.Alignment.Stretch
        };
    }

    #region Properties

    public FilterHeader Header
    {
        get
        {
            return _header;
        }
        private set
        {
            _header = value;
        }
    }

    public Filter Filter
    {
        get
        {
            return _filter;
        }
        private set
        {
            _filter = value;
        }
    }

    /// <summary>
    /// Content is whatever sits at index 1, so it depends on the header holding index 0. The setter
    /// replaces an existing editor or appends the first one. The getter returns null until an
    /// editor is set, and SyncExpandedState, ApplyTheme, the expand handler and GetVisibleElements
    /// all read Content without a null check.
    /// </summary>
    public Framework.Element Content
    {
        get
        {
            if (Children.Count > 1)
                return this.Children[1];
            return null;
        }
        set
        {
            if (Children.Count > 1)
                this.Children[1] = value;
            else
                Children.Add((Framework.Element)value);
        }
    }

    #endregion

    #region Methods

    public override void Layout(System.Drawing.Graphics g)
    {
        base.Layout(g);
    }

    /// <summary>
    /// Casts the provider's CurrentTheme to DataFilterTheme, so it needs a data-filter theme. It
    /// styles the header, the editor's own Style and this row's background with a fixed 2-pixel
    /// margin. The editor gets a style pass if it is an IThemedStyleTarget, and a full ApplyTheme
    /// only when updateChildUIs is true and it is an IDropDownValueEditor.
    /// </summary>
    public virtual void ApplyTheme(Win.Themes.BaseThemeProvider provider, bool updateChildUIs)
    {
        DataFilterTheme theme = (DataFilterTheme)provider.CurrentTheme;

        Header.ApplyTheme(theme);
        theme.Filter.ApplyToStyle(Content.Style);
        Style.BackColor = theme.Filter.BackColor;
        Style.Margins = new Framework.Thickness(2);

        IThemedStyleTarget ui = Content as IThemedStyleTarget;
        if (ui != null)
            ui.ApplyStyle(theme);           

        IDropDownValueEditor panel = Content as IDropDownValueEditor;
        if (panel != null && updateChildUIs)
            panel.ApplyTheme(provider);

    }

    /// <summary>
    /// The chained assignment copies Filter.Expanded into the header and then into the editor's
    /// visibility. If the header's value changes, its IsExpandedChanged handler runs and writes the
    /// same value back, so nothing moves further.
    /// </summary>
    public void SyncExpandedState()
    {
        Content.Visible = Header.IsExpanded = Filter.Expanded;
    }

    #endregion

    #region Events and Handlers

    /// <summary>
    /// The header's clear button resets the filter by calling Reset with true.
    /// </summary>
    private void _header_ClearClick(object sender, EventArgs e)
    {
        Filter.Reset(true);
    }

    /// <summary>
    /// User-driven toggle: the header's new state is pushed into the filter and shows or hides the
    /// editor. If the filter answers with PropertyChanged for Expanded, that handler writes the
    /// same value back to the header, and IsExpanded's equality guard ends the round trip.
    /// </summary>
    private void _header_ExpandedChanged(object sender, EventArgs e)
    {
        Content.Visible = Filter.Expanded = Header.IsExpanded;
    }

    /// <summary>
    /// Only the three named properties are mirrored, and others are ignored. For Expanded only the
    /// header is set here. The editor's visibility then follows through the header's
    /// IsExpandedChanged handler, and only when the value actually differs.
    /// </summary>
    private void _filter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "Expanded":
                Header.IsExpanded = Filter.Expanded;
                break;
            case "HeaderText":
                Header.HeaderText = Filter.HeaderText;
                break;
            case "ShowHeader":
                Header.Visible = Filter.ShowHeader;
                break;
        }            
    }

    #endregion

}

/// <summary>
/// A focusable strip docked as expand button on the left, caption filling the middle and clear
/// button on the right. The header style and both button styles are created with this element as
/// owner and given names, so UpdateStyle can tell them apart by name.
/// </summary>
internal class FilterHeader : Framework.DockPanel, Framework.IToolTipElement
{
    private readonly HeaderTextElement _captionText;
    private readonly Framework.ButtonElement _expandButton;
    private readonly Framework.ButtonElement _clearButton;
    /// <summary>
    /// Starts true, so a new header is expanded until the owning row copies the filter's state in.
    /// </summary>
    private bool _isFilterExpanded;
    /// <summary>
    /// Created lazily by ApplyTheme. Render reads its border width when the theme shows a focus
    /// border, so ApplyTheme must run before a focused render.
    /// </summary>
    private Framework.Style _focusStyle;

    // Events and Handlers

    public event EventHandler IsExpandedChanged;
    public event EventHandler ClearRequested;

    #region Constructor

    public FilterHeader()
    {
        _isFilterExpanded = true;
        Focusable = true;
        HitTestable = true;
        ShowFocusRectangle = false;
        Style = new Framework.Style(this)
        {
            Name = "Header",
        };

        _expandButton = NewButtonElement("ExpandButton");
        _expandButton.Click += (s, e) =>
        {
            IsExpanded = !IsExpanded;
        };

        var expanderButtonContainer = NewContainerElement();
        expanderButtonContainer.Children.Add(_expandButton);
        AddChild(expanderButtonContainer, System.Windows.Forms.DockStyle.Left);

        Framework.GridPanel captionContainer = new Framework.GridPanel();
        captionContainer.Columns.Add();
        captionContainer.Rows.Add();
        _captionText = new HeaderTextElement();
        AddChild(captionContainer, System.Windows.Forms.DockStyle.Fill);
        captionContainer.Rows[0].Children.Add(_captionText);

        _clearButton = NewButtonElement("ClearButton");
        _clearButton.Click += (s, e) =>
        {
            OnClearClick();
        };

        var clearButtonContainer = NewContainerElement();
        clearButtonContainer.Children.Add(_clearButton);
        AddChild(clearButtonContainer, System.Windows.Forms.DockStyle.Right);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Needs both an enclosing ChecklistFilterHost and an enclosing DataFilterPanel. When the
    /// filter has a tooltip, the panel's TooltipShowing handlers can rewrite or cancel it before it
    /// is shown. A cancelled or empty tooltip gives an empty string.
    /// </summary>
    public string ToolTipText
    {
        get
        {
            ChecklistFilterHost parent = (ChecklistFilterHost)GetParentOfType(typeof(ChecklistFilterHost));
            if (!string.IsNullOrEmpty(parent.Filter.ToolTip))
            {
                DataFilterPanel table = (DataFilterPanel)GetParentOfType(typeof(DataFilterPanel));
                BeforeTooltipShowEventArgs e = new BeforeTooltipShowEventArgs(parent.Filter, parent.Filter.ToolTip)
                {
                    ToolTip = parent.Filter.ToolTip
                };

                table.OnBeforeTooltipShow(e);
                if (e.Cancel)
                    return string.Empty;

                return e.ToolTip;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Resolved on each read through the enclosing DataFilterPanel, which takes it from its
    /// FilterHost.
    /// </summary>
    protected Win.DataFilter.Styles.DataFilterTheme Theme
    {
        get
        {
            return ((DataFilterPanel)GetParentOfType(typeof(DataFilterPanel))).Theme;
        }
    }

    /// <summary>
    /// The setter raises IsExpandedChanged only on a real change. This guard is what stops the
    /// header and filter sync handlers from calling each other without end.
    /// </summary>
    public bool IsExpanded
    {
        get
        {
            return _isFilterExpanded;
        }
        set
        {
            if (value != _isFilterExpanded)
            {
                _isFilterExpanded = value;
                OnExpandedChanged();
            }
        }
    }

    public string HeaderText
    {
        get
        {
            return _captionText.Text;
        }
        set
        {
            _captionText.Text = value;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// The expand button side is the theme glyph size converted to pixels and then DPI-scaled,
    /// while the clear button stays at a fixed 18x18. The caption copies wrap and alignment from
    /// this header's Style, so it must run after FilterCaption has been applied to that style.
    /// SetDirty(true) asks for a new layout with the new sizes.
    /// </summary>
    public void ApplyTheme(Win.DataFilter.Styles.DataFilterTheme theme)
    {
        theme.FilterCaption.ApplyToStyle(Style);

        _expandButton.Style.Padding = theme.FilterCaption.Glyph.Padding;
        _expandButton.Style.Margins = theme.FilterCaption.Glyph.Margins;

        int size = DpiScaler.Scale(GlyphSizeConverter.ToPixels(theme.FilterCaption.Glyph.GlyphSize));
        _expandButton.Size = new System.Drawing.Size(size, size);
        _clearButton.Size = new System.Drawing.Size(18, 18);
        _captionText.Style.WordWrap = this.Style.WordWrap;
        _captionText.Style.HorizontalAlignment = this.Style.HorizontalAlignment;
        _captionText.Style.VerticalAlignment = this.Style.VerticalAlignment;

        if (_focusStyle == null)
            _focusStyle = new Framework.Style();

        _focusStyle.Border = 2;
        _focusStyle.BorderColor = theme.FocusBorderColor;
        SetDirty(true);
    }

    /// <summary>
    /// Precedence is pressed, then hot, then expanded, then plain. For example, a header pressed
    /// while expanded takes the Pressed style, not Expanded.
    /// </summary>
    private Framework.Style GetHeaderStyle()
    {
        if (IsPressed)
            return Theme.FilterCaption.Pressed.GetStyle();
        else if (IsHot)
            return Theme.FilterCaption.Hot.GetStyle();
        else if (IsExpanded)
            return Theme.FilterCaption.Expanded.GetStyle();
        else
            return Theme.FilterCaption.GetStyle();
    }

    /// <summary>
    /// Picks a glyph from three inputs: expanded or collapsed, then the element's pressed, hot or
    /// normal state (pressed wins over hot). Any GlyphType other than Glyph selects the Arrow
    /// variant of the same state.
    /// </summary>
    private Glyphs GetGlyphType(Framework.Element e, DataFilterCaptionGlyphStyle glyphStyle, bool isExpanded)
    {
        if (isExpanded)
        {
            if (e.IsPressed)
            {
                if (glyphStyle.GlyphType != Styles.DataFilterGlyphType.Glyph)
                    return Win.DataFilter.Glyphs.ExpandedArrowPressed;
                return Win.DataFilter.Glyphs.ExpandedPressed;
            }
            else if (e.IsHot)
            {
                if (glyphStyle.GlyphType != Styles.DataFilterGlyphType.Glyph)
                    return Win.DataFilter.Glyphs.ExpandedArrowHot;
                return Win.DataFilter.Glyphs.ExpandedHot;
            }
            else
            {
                if (glyphStyle.GlyphType != Styles.DataFilterGlyphType.Glyph)
                    return Win.DataFilter.Glyphs.ExpandedArrow;
                return Win.DataFilter.Glyphs.Expanded;
            }
        }
        else
        {
            if (e.IsPressed)
            {
                if (glyphStyle.GlyphType != Styles.DataFilterGlyphType.Glyph)
                    return Win.DataFilter.Glyphs.CollapsedArrowPressed;
                return Win.DataFilter.Glyphs.CollapsedPressed;
            }
            else if (e.IsHot)
            {
                if (glyphStyle.GlyphType != Styles.DataFilterGlyphType.Glyph)
                    return Win.DataFilter.Glyphs.CollapsedArrowHot;
                return Win.DataFilter.Glyphs.CollapsedHot;
            }
            else
            {
                if (glyphStyle.GlyphType != Styles.DataFilterGlyphType.Glyph)
                    return Win.DataFilter.Glyphs.CollapsedArrow;
                return Win.DataFilter.Glyphs.Collapsed;
            }
        }           
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Dispatches on the dynamic style's name and returns true once a name is handled. Unnamed or
    /// unknown styles go to the base class. For "Header" the brushes and fore color follow the
    /// state style from GetHeaderStyle, but the border always comes from the base FilterCaption.
    /// </summary>
    protected override bool UpdateStyle(Framework.DynamicStyle style, Framework.Element e)
    {
        if (style.Name == "Header")
        {
            Framework.Style type = GetHeaderStyle();
            style.BackBrushProvider = type.BackBrushProvider;
            style.BorderBrush = type.BorderBrush;
            style.ForeColor = type.ForeColor;
            style.Border = Theme.FilterCaption.Border;

            return true;
        }
        else if (style.Name == "ExpandButton")
        {
            DataFilterCaptionGlyphStyle glyphStyle = Theme.FilterCaption.Glyph;
            DataFilterPanel table = (DataFilterPanel)GetParentOfType(typeof(DataFilterPanel));
            Glyphs glyph = GetGlyphType(e, glyphStyle, IsExpanded);

            if (IsExpanded)
            {
                if (e.IsPressed)
                    style.BackImage = table.GetImage(glyph, glyphStyle.Expanded.Pressed.BackColor, glyphStyle.Expanded.Pressed.BorderColor, glyphStyle.Expanded.Pressed.ForeColor, glyphStyle.GlyphSize);
                else if (e.IsHot)
                    style.BackImage = table.GetImage(glyph, glyphStyle.Expanded.Hot.BackColor, glyphStyle.Expanded.Hot.BorderColor, glyphStyle.Expanded.Hot.ForeColor, glyphStyle.GlyphSize);
                else
                    style.BackImage = table.GetImage(glyph, glyphStyle.Expanded.BackColor, glyphStyle.Expanded.BorderColor, glyphStyle.Expanded.ForeColor, glyphStyle.GlyphSize);
            }
            else
            {
                if (e.IsPressed)
                    style.BackImage = table.GetImage(glyph, glyphStyle.Collapsed.Pressed.BackColor, glyphStyle.Collapsed.Pressed.BorderColor, glyphStyle.Collapsed.Pressed.ForeColor, glyphStyle.GlyphSize);
                else if (e.IsHot)
                    style.BackImage = table.GetImage(glyph, glyphStyle.Collapsed.Hot.BackColor, glyphStyle.Collapsed.Hot.BorderColor, glyphStyle.Collapsed.Hot.ForeColor, glyphStyle.GlyphSize);
                else
                    style.BackImage = table.GetImage(glyph, glyphStyle.Collapsed.BackColor, glyphStyle.Collapsed.BorderColor, glyphStyle.Collapsed.ForeColor, glyphStyle.GlyphSize);
            }

            return true;
        }
        else if (style.Name == "ClearButton")
        {
            DataFilterClearGlyphStyle glyphStyle = Theme.FilterCaption.FilterClearGlyph;
            DataFilterPanel table = (DataFilterPanel)GetParentOfType(typeof(DataFilterPanel));

            if (e.IsPressed)
            {
                style.BackImage = table.GetImage(Glyphs.ClearFilter, glyphStyle.Pressed.BackColor, glyphStyle.Pressed.BorderColor, glyphStyle.Pressed.ForeColor, GlyphSize.Small);
            }
            else if (e.IsHot)
                style.BackImage = table.GetImage(Glyphs.ClearFilter, glyphStyle.Hot.BackColor, glyphStyle.Hot.BorderColor, glyphStyle.Hot.ForeColor, GlyphSize.Small);
            else
                style.BackImage = table.GetImage(Glyphs.ClearFilter, glyphStyle.BackColor, glyphStyle.BorderColor, glyphStyle.ForeColor, GlyphSize.Small);

            return true;
        }

        return base.UpdateStyle(style, e);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Shows or hides the clear button. FilterRowList.SetExpandedAll and AddFilter drive it from
    /// the panel's stored flag.
    /// </summary>
    public bool ClearButtonVisible
    {
        get
        {
            return _clearButton.Visible;
        }
        set
        {
            _clearButton.Visible = value;
        }
    }

    #endregion

    #region Events and Handlers

    protected void OnExpandedChanged()
    {
        IsExpandedChanged?.Invoke(this, EventArgs.Empty);
    }

    protected void OnClearClick()
    {
        ClearRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Scrolls this header into view in the host, which must be an XView for the cast to succeed.
    /// The base handler is not called.
    /// </summary>
    public override void OnGotFocus(EventArgs e)
    {
        ((Framework.XView)HostControl).ScrollIntoView(this);
    }

    /// <summary>
    /// Space or Enter toggles expansion only if nothing handled the key first. The key is marked
    /// handled before the base call, so later handlers see it as consumed.
    /// </summary>
    public override void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
    {
        if (((e.KeyCode == System.Windows.Forms.Keys.Space) || (e.KeyCode == System.Windows.Forms.Keys.Enter)) && (!e.Handled))
        {
            IsExpanded = !IsExpanded;
            e.Handled = true;
        }
        base.OnKeyUp(e);
    }

    /// <summary>
    /// The focus cue is drawn only when the host control has focus and this header is the view's
    /// focused element. Without ShowFocusBorder it falls back to the system dotted rectangle inside
    /// the border.
    /// </summary>
    public override void Render(System.Drawing.Graphics g, System.Drawing.Rectangle bounds)
    {
        base.Render(g, bounds);

        if (HostControl.Focused && Focusable && HostView.FocusedElement == this)
        {
            bounds = Style.Border.Deflate(bounds);
            if (!Theme.ShowFocusBorder)
                System.Windows.Forms.ControlPaint.DrawFocusRectangle(g, bounds);
            else
            {
                // A pen is centered on its path, so the rectangle is inset by half the width and
                // shrunk by the full width. With borderWidth 2, bounds move by 1 and lose 2 in
                // width and height, and the stroke stays inside the header.
                int borderWidth = _focusStyle.Border.Right;
                bounds.Offset(borderWidth / 2, borderWidth / 2);
                bounds.Width -= borderWidth;
                bounds.Height -= borderWidth;

                DataFilterCaptionStyle captionStyle = Theme.FilterCaption;

                if (captionStyle.Corners.IsEmpty)
                {
                    // default shape: rectangle
                    using (var pen = new System.Drawing.Pen(Theme.FocusBorderColor, borderWidth))
                    {
                        g.DrawRectangle(pen, bounds);
                    }
                }
                else
                {
                    // apply user-defined path
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                    using (var focusBrush = new System.Drawing.SolidBrush(Theme.FocusBorderColor))
                    using (var path = Framework.DrawUtil.CreateBorderPath(captionStyle.Corners, RightToLeft, bounds, borderWidth))
                    {
                        g.FillPath(focusBrush, path);
                    }
                }
            }                
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Centers a button inside its docked slot, so the glyph does not stretch with the header
    /// height.
    /// </summary>
    private Framework.RowPanel NewContainerElement()
    {
        return new Framework.RowPanel()
        {
            Style = new Framework.Style()
            {
                VerticalAlignment = Framework.Alignment.Center,
                HorizontalAlignment = Framework.Alignment.Center
            }
        };
    }

    /// <summary>
    /// BackImageScaling None with centered alignment draws the glyph at its generated pixel size.
    /// The named, owned style routes the button through UpdateStyle.
    /// </summary>
    private Framework.ButtonElement NewButtonElement(string name)
    {
        return new Framework.ButtonElement()
        {
            Style = new Framework.Style(this)
            {
                Name = name,
                BackImageAlignment = Framework.ImageAlignment.Center,
                BackImageScaling = Framework.ImageScaling.None
            }
        };
    }

    #endregion
}

/// <summary>
/// Caption text with a 3-pixel horizontal margin. It is not hit-testable, so the text itself takes
/// no pointer hits.
/// </summary>
internal class HeaderTextElement : Framework.TextElement
{
    public HeaderTextElement()
    {
        Style = new Framework.Style()
        {
            Margins = new Framework.Thickness(3, 0),
        };
        HitTestable = false;
    }
}

/// <summary>
/// Vertical list of rows. ApplyTheme and SetExpandedAll cast every child to ChecklistFilterHost, so
/// only such rows may be added.
/// </summary>
internal class FilterRowList : Framework.ColumnPanel
{
    public FilterRowList()
    {
        Style = new Framework.Style()
        {
            HorizontalAlignment = Framework.Alignment.Stretch
        };
    }

    public int Count
    {
        get
        {
            return Children.Count;
        }
    }

    public void ApplyTheme(Win.Themes.BaseThemeProvider provider, bool updateChildUIs)
    {
        foreach (ChecklistFilterHost row in Children)
            row.ApplyTheme(provider, updateChildUIs);
    }

    public void InsertRow(ChecklistFilterHost element, int index)
    {
        Children.Insert(index, element);
    }

    /// <summary>
    /// Ignores an index at or past Count and a move to the row's current position. The index counts
    /// after removal: for rows A,B,C, moving A to 2 gives B,C after removal and then B,C,A.
    /// </summary>
    public void MoveRow(ChecklistFilterHost element, int index)
    {
        if (index < Children.Count && index != Children.IndexOf(element))
        {
            Children.Remove(element);
            Children.Insert(index, element);
        }                
    }

    /// <summary>
    /// Despite the name, this only shows or hides each row's clear button and changes no expansion
    /// state.
    /// </summary>
    public void SetExpandedAll(bool showCollapsed)
    {
        foreach (ChecklistFilterHost row in Children)
            row.Header.ClearButtonVisible = showCollapsed;
    }

    public void RemoveRowAt(int index)
    {
        Children.RemoveAt(index);
    }

    public void ClearRows()
    {
        Children.Clear();
    }

    /// <summary>
    /// Returns the row's header, not the row, so callers checking Visible are checking header
    /// visibility.
    /// </summary>
    public FilterHeader GetRow(int index)
    {
        return ((ChecklistFilterHost)Children[index]).Header;
    }
}

/// <summary>
/// Children[0] is the caption text and Children[1] the row list. Theme and glyph images come from
/// the FilterHost set by SetHost.
/// </summary>
internal class DataFilterPanel : Framework.ColumnPanel, IFilterPanelHost
{
    private readonly Framework.TextElement _panelHeaderText;
    private readonly FilterRowList _panel;
    private FilterHost _dispatcher;
    /// <summary>
    /// Backing delegate for the TooltipShowing event, combined and removed by hand in the event's
    /// accessors.
    /// </summary>
    private EventHandler<BeforeTooltipShowEventArgs> BeforeTooltipShow;
    /// <summary>
    /// Kept so that rows added later by AddFilter get the same clear-button visibility as those
    /// already present.
    /// </summary>
    private bool _showCollapseButton;
    private AutoWidthMode _autoSize;

    public DataFilterPanel()
    {
        _panelHeaderText = new Framework.TextElement()
        {
            Style = new Framework.Style()
        };
        Children.Add(_panelHeaderText);

        _panel = new FilterRowList();
        Children.Add(_panel);
        Style = new Framework.Style()
        {
            HorizontalAlignment = Framework.Alignment.Stretch
        };
    }

    /// <summary>
    /// Marks the panel dirty, because Layout applies the auto-width logic only on a dirty pass.
    /// </summary>
    public void SetAutoWidthMode(AutoWidthMode mode)
    {
        _autoSize = mode;
        SetDirty(); 
    }

    public bool CaptionVisible
    {
        get
        {                
            return _panelHeaderText.Visible;
        }
        set
        {
            _panelHeaderText.Visible = value;
        }
    }

    /// <summary>
    /// Applies the flag to existing rows and stores it for future rows.
    /// </summary>
    public void SetAllExpanded(bool value)
    {
        _panel.SetExpandedAll(value);

        _showCollapseButton = value;
    }

    public void SetHost(FilterHost dispatcher)
    {
        _dispatcher = dispatcher;
    }

    /// <summary>
    /// Tests the filter's type in a fixed order, and the first match picks the editor. Expansion is
    /// synced only after Content is set, and theming reads Theme, so SetHost must have run. The row
    /// is inserted last at the given index.
    /// </summary>
    public void AddFilter(Filter filter, int index)
    {
        ChecklistFilterHost element = new ChecklistFilterHost(filter);
        Win.DataFilter.BoolFilter BooleanFilter = filter as Win.DataFilter.BoolFilter;
        Win.DataFilter.RangeFilter RangeFilter = filter as Win.DataFilter.RangeFilter;
        Win.DataFilter.DateRangeFilter DateRangeFilter = filter as Win.DataFilter.DateRangeFilter;
        Win.DataFilter.ChecklistFilter ListFilter = filter as Win.DataFilter.ChecklistFilter;
        Win.DataFilter.CustomFilter CustomFilter = filter as Win.DataFilter.CustomFilter;
        Win.DataFilter.CalendarFilter CalendarFilter = filter as Win.DataFilter.CalendarFilter;

        if (BooleanFilter != null)
            element.Content = new BooleanFilterUI(BooleanFilter);
        else if (RangeFilter != null)
            element.Content = new RangeFilterUI(RangeFilter);
        else if (DateRangeFilter != null)
            element.Content = new DateRangeFilterUI(DateRangeFilter);
        else if (ListFilter != null)
            element.Content = new ChecklistFilterUI(ListFilter);
        else if (CustomFilter != null)
            element.Content = new CustomFilterUI(CustomFilter);
        else if (CalendarFilter != null)
            element.Content = new CalendarFilterUI(CalendarFilter);


        element.SyncExpandedState();
        element.ApplyTheme(Theme.GetThemeProvider(), true);

        element.Header.ClearButtonVisible = _showCollapseButton;

        _panel.InsertRow(element, index);
    }

    public void RemoveFilterAt(int index)
    {
        _panel.RemoveRowAt(index);
    }

    /// <summary>
    /// The source is a position in the current list, and the destination follows MoveRow's rules,
    /// counted after removal.
    /// </summary>
    public void MoveFilter(int srcDockedIndex, int destDockedIndex)
    {
        _panel.MoveRow((ChecklistFilterHost)_panel.Children[srcDockedIndex], destDockedIndex);
    }

    public void ClearFilters()
    {
        _panel.ClearRows();
    }

    public void SetHeaderText(string text)
    {
        _panelHeaderText.Text = text;
    }

    /// <summary>
    /// Styles the panel and caption first, then each row, then invalidates so the new colors are
    /// repainted.
    /// </summary>
    public void ApplyTheme(Win.Themes.BaseThemeProvider provider, bool updateChildUIs)
    {
        DataFilterTheme theme = (DataFilterTheme)provider.CurrentTheme;
        theme.Common.ApplyToStyle(Style);
        theme.Header.ApplyToStyle(_panelHeaderText.Style);

        _panel.ApplyTheme(provider, updateChildUIs);
        this.Invalidate();
    }

    public event EventHandler<BeforeTooltipShowEventArgs> TooltipShowing
    {
        add { BeforeTooltipShow = (EventHandler<BeforeTooltipShowEventArgs>)Delegate.Combine(BeforeTooltipShow, value); }
        remove { BeforeTooltipShow = (EventHandler<BeforeTooltipShowEventArgs>)Delegate.Remove(BeforeTooltipShow, value); }
    }

    public DataFilterTheme Theme
    {
        get
        {
            return _dispatcher.Theme;
        }
    }

    public int RowCount
    {
        get
        {
            return _panel.Children.Count;
        }
    }

    /// <summary>
    /// Glyph bitmaps are produced by the host, so every header and button image goes through here.
    /// </summary>
    public System.Drawing.Image GetImage(Glyphs glyph, System.Drawing.Color backColor, System.Drawing.Color borderColor, System.Drawing.Color innerColor, GlyphSize glyphSize = GlyphSize.Small)
    {
        return _dispatcher.GetImage(glyph, backColor, borderColor, innerColor, glyphSize);
    }

    /// <summary>
    /// Called by FilterHeader.ToolTipText. Handlers may change e.ToolTip or set Cancel.
    /// </summary>
    public void OnBeforeTooltipShow(BeforeTooltipShowEventArgs e)
    {
        BeforeTooltipShow?.Invoke(this, e);
    }

    #region IFilterPanelHost
    /// <summary>
    /// Finds the row containing the element and scans forward to the next row with a visible
    /// header. If none is found, it returns the current row's header. Example: with row 1's header
    /// hidden, from row 0 it gives header 2, and from row 2 it stays on header 2. A null element,
    /// or one outside any row, gets the first visible header, or null when there is none.
    /// </summary>
    public Framework.Element GetNextVisibleElement(Framework.Element header)
    {
        if (header != null)
        {
            ChecklistFilterHost parent = header.GetParentOfType(typeof(ChecklistFilterHost)) as ChecklistFilterHost;
            if (parent != null)
            {
                int currentIndex = _panel.Children.IndexOf(parent);
                int nextVisibleIndex = currentIndex + 1;

                while (nextVisibleIndex < _panel.Children.Count && !_panel.GetRow(nextVisibleIndex).Visible)
                {
                    nextVisibleIndex++;
                }

                if (nextVisibleIndex < _panel.Children.Count)
                {
                    currentIndex = nextVisibleIndex;
                }

                return _panel.GetRow(currentIndex);
            }
        }

        return _panel.Children.Cast<ChecklistFilterHost>().Where(x => x.Header.Visible).FirstOrDefault()?.Header;
    }

    /// <summary>
    /// Steps back only when the element is the row's header itself. An element inside an editor
    /// returns its own row's header. Example: from an editor in row 2 it gives header 2, and from
    /// header 2 with row 1's header hidden it gives header 0. Without a row it returns the last
    /// visible header.
    /// </summary>
    public Framework.Element GetPreviousVisibleElement(Framework.Element header)
    {
        if (header != null)
        {
            ChecklistFilterHost parent = header.GetParentOfType(typeof(ChecklistFilterHost)) as ChecklistFilterHost;
            if (parent != null)
            {
                int currentIndex = _panel.Children.IndexOf(parent);

                if (header == parent.Header)
                {
                    int nextVisibleIndexBackwards = currentIndex - 1;

                    while (nextVisibleIndexBackwards >= 0 && !_panel.GetRow(nextVisibleIndexBackwards).Visible)
                    {
                        nextVisibleIndexBackwards--;
                    }

                    if (nextVisibleIndexBackwards >= 0)
                    {
                        currentIndex = nextVisibleIndexBackwards;
                    }
                }

                return _panel.GetRow(currentIndex);
            }
        }

        return _panel.Children.Cast<ChecklistFilterHost>().Where(x => x.Header.Visible).LastOrDefault()?.Header;
    }

    /// <summary>
    /// The order is, for each row, its header if visible and then its editor's elements. A
    /// collapsed row, whose Content is hidden, or an editor that is not an IElementListProvider
    /// adds only the header.
    /// </summary>
    public List<Framework.Element> GetVisibleElements()
    {
        List<Framework.Element> elements = new List<Framework.Element>();
        foreach (ChecklistFilterHost row in _panel.Children)
        {
            if (row.Header.Visible)
            {
                elements.Add(row.Header);
            }

            IElementListProvider ui = row.Content as IElementListProvider;
            if (row.Content.Visible && ui != null)
            {
                List<Framework.Element> uiElements = ui.GetVisibleElements();
                elements.AddRange(uiElements);
            }
        }

        return elements;
    }
    #endregion

    #region Overrides

    /// <summary>
    /// Works only on a dirty pass. In Grow mode with a parent not docked Fill, the first layout
    /// measures the parent's extra width beyond the host's client area. The panel is then laid out
    /// again with Width reset to -1, and the Width it reports is read. Example: parent 300 and
    /// client 280 give an offset of 20. A measured width of 320 needs 340, so the parent grows to
    /// 340. A width of 200 needs only 220, so the panel stretches to 280. The parent is never
    /// shrunk.
    /// </summary>
    public override void Layout(System.Drawing.Graphics g)
    {
        if (IsDirty)
        {
            System.Windows.Forms.Control parent = HostControl?.Parent;

            if (_autoSize == AutoWidthMode.Grow && parent != null && parent.Dock != System.Windows.Forms.DockStyle.Fill)
            {
                base.Layout(g);

                int testOwnerOffset = parent.Width - HostControl.ClientRectangle.Width;

                this.Width = -1;
                base.Layout(g);

                int reportWidth = this.Width + testOwnerOffset;
                if (parent.Width < reportWidth)
                    parent.Width = reportWidth;
                else
                    this.Width = (parent.Width - testOwnerOffset);

                // Force the layout with the new width
                base.Layout(g);
            }
            else
                base.Layout(g);
        }
    }

    #endregion

}

/// <summary>
/// Exposes a glyph check box as an IValueEditor, with Value mapped to Checked.
/// </summary>
internal class CheckBoxValueEditorElement : GlyphCheckElement, C1.Win.DataFilter.IValueEditor
{
    #region Constructor

    public CheckBoxValueEditorElement()
    {
        AutoWidth = true;
        AutoHeight = true;
        Style = new C1.Framework.Style();
    }

    #endregion

    #region Implementation of IValueEditor

    public object Value
    {
        get
        {
            return Checked;
        }
        // A bool sets Checked, and any other value, null included, clears it.
        set
        {
            if (value is bool)
                Checked = (bool)value;
            else
                Checked = false;
        }
    }

    public event EventHandler ValueChanged;

    public void Dispose()
    {
    }

    #endregion

    #region Overrides           

    /// <summary>
    /// ValueChanged fires after the base handling, so listeners already see the new Checked value.
    /// </summary>
    protected override void OnCheckedChanged()
    {
        base.OnCheckedChanged();

        ValueChanged?.Invoke(this, EventArgs.Empty);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// The theme's check-box glyph style goes to the first child. Vertical centering is set last,
    /// so it overrides what the theme applied.
    /// </summary>
    public void ApplyStyle(Styles.FilterEditorTheme theme)
    {
        theme.CheckBox.ApplyToStyle(Style);
        theme.CheckBox.Glyph.ApplyToStyle(Children[0].Style);
        Style.VerticalAlignment = Framework.Alignment.Center;
    }

    /// <summary>
    /// The cast means any theme that is not a FilterEditorTheme throws InvalidCastException.
    /// </summary>
    public override void ApplyStyle(Themes.BaseStyle theme)
    {
        ApplyStyle((Styles.FilterEditorTheme)theme);
    }

    /// <summary>
    /// Needs an enclosing FilterEditorHost to render the glyph, always at Small size.
    /// </summary>
    protected override System.Drawing.Image GetCheckboxImage()
    {
        Glyphs glyph;
        System.Drawing.Color backColor, borderColor, innerColor;

        GetGlyphAndColors(out glyph, out backColor, out borderColor, out innerColor);

        FilterEditorHost table = GetParentOfType(typeof(FilterEditorHost)) as FilterEditorHost;

        return table.GetImage(glyph, backColor, borderColor, innerColor, C1.Win.DataFilter.GlyphSize.Small);

    }

    /// <summary>
    /// Reads the checked, indeterminate and unchecked glyph styles and the glyph size from the
    /// enclosing FilterEditorHost's theme.
    /// </summary>
    protected override void GetItemStyles(out Styles.BaseItemStyle checkedStyle, out Styles.BaseItemStyle indeterminateStyle, out Styles.BaseItemStyle uncheckedStyle, out GlyphSize sz)
    {
        Styles.FilterEditorTheme theme = (GetParentOfType(typeof(FilterEditorHost)) as FilterEditorHost).Theme;
        checkedStyle = theme.CheckBox.Glyph.Checked;
        indeterminateStyle = theme.CheckBox.Glyph.Indeterminate;
        uncheckedStyle = theme.CheckBox.Glyph.Unchecked;
        sz = theme.CheckBox.Glyph.GlyphSize;
    }
  
    #endregion

    #region Implementation of IValueEditor

    bool IValueEditor.Enabled
    {
        get
        {
            return Enabled;
        }
        set
        {
            Enabled = value;
        }
    }
    #endregion
}
