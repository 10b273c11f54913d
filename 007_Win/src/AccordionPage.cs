/*
 * Represents one accordion page as a dock panel. It holds a PageHeader and keeps that header's
 * expand icon, corner radii, icon visibility, docking side and theme in step with the page's
 * expanded state and expand direction. Header clicks are re-raised as PageHeaderClick with this
 * element as sender. State changes call SetDirty, so the next Layout pass stretches the header
 * across the parent AccordionLayout and recomputes the corner radius. LayoutChildren then measures
 * the docked children, adds ExpandedHeight or ExpandedWidth when expanded, and places each child
 * edge by edge, with Fill children taking what remains. The expand icon fields stay null until
 * SetExpandIcons is called, so state changes made before that pass null icons to the header.
 */
using C1.Framework;
using C1.Win.Accordion;
using C1.Win.Accordion.Styles;
using C1.Win.Util;
using C1.Win.Themes;
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

// A header Element host multiple panelTexts and icons in a DockPanel
internal class AccordionPage : DockPanel, IToolTipElement
{
    #region events
    /// <summary>
    /// Raised with this AccordionPage, not the PageHeader, as sender, so handlers can tell which
    /// page's header was clicked.
    /// </summary>
    public event EventHandler<PageHeaderClickEventArgs> PageHeaderClick;
    #endregion

    #region readonly
    /// <summary>
    /// Owning page, used for accordion-wide settings and styles, for copying font and fore colour,
    /// and for UpdateBounds after a direction change.
    /// </summary>
    private readonly C1AccordionPage _page;
    /// <summary>
    /// The header element, added as the first docked child in the constructor and re-docked by
    /// SetExpandDirection.
    /// </summary>
    private readonly PageHeader _buttonBar;
    #endregion

    /// <summary>
    /// Drives which expand or collapse icon is shown, which header corners stay rounded, and
    /// whether LayoutChildren adds the expanded content size.
    /// </summary>
    private bool _expanded = false;
    private bool _rightToLeft = false;
    private bool _isActivePage;
    private Orientation _orientation;
    /// <summary>
    /// Together with _expanded, selects the icon in SetExpandButtonIcon and the corner shape in
    /// ApplyCorners.
    /// </summary>
    private ExpandDirection _direction = ExpandDirection.Down;

    /// <summary>
    /// Vertical and horizontal icon pairs, filled by SetExpandIcons with resource defaults for any
    /// null argument.
    /// </summary>
    private C1Icon _collapseIcon;
    private C1Icon _expandIcon;
    private C1Icon _hExpandIcon;
    private C1Icon _hCollapseIcon;
    private C1Icon _icon;
    private C1Icon _closeIcon;

    #region partlayout size
    /// <summary>
    /// Extra content size that LayoutChildren adds when expanded: _height for vertical orientation,
    /// _width for horizontal.
    /// </summary>
    private int _width = 200;
    private int _height = 200;
    #endregion

    /// <summary>
    /// ShowAlways and HideAlways override any requested visibility; any other mode defers to the
    /// flag passed to ApplyIconVisibility.
    /// </summary>
    private IconsDisplayMode _iconsDisplayMode;
    private IconsDisplayMode _expandIconsDisplayMode;
    private IconsDisplayMode _closeIconsDisplayMode;


    /// <summary>
    /// Created on demand by EnsurePageLayout.
    /// </summary>
    private AccordionPageProvider _pageLayout;

    #region ctor

    public AccordionPage(C1AccordionPage page)
    {
        _page = page;
        RightToLeft = false;
        // A fresh Style is needed here because ApplyTheme, ApplyCorners callers and Layout all
        // read Style and its Corners.
        Style = new Style();
        _orientation = Orientation.Vertical;

        _buttonBar = new PageHeader();
        // Forwards the header's click so listeners subscribe to the page rather than to its
        // header.
        _buttonBar.HeaderClicked += (s, e) =>
        {
            if (PageHeaderClick != null)
                PageHeaderClick(this, e);
        };
        AddChild(_buttonBar, DockStyle.Top);
    }
    #endregion

    #region private properties
    // the page that container the CaptionPart
    internal C1AccordionPage OwnerPage
    {
        get { return _page; }
    }

    internal PageHeader Header
    {
        get { return _buttonBar; }
    }

    internal int ExpandedHeight
    {
        get { return _height; }
        set
        {
            // Marks the page dirty only when the changed size is the one used by the current
            // orientation; setting ExpandedHeight on a horizontal page stores the value without
            // relayout.
            if (_height != value)
            {
                _height = value;
                if (_orientation == Orientation.Vertical)
                    SetDirty(true);
            }
        }
    }

    internal int ExpandedWidth
    {
        get { return _width; }
        set
        {
            if (_width != value)
            {
                _width = value;
                if (_orientation == Orientation.Horizontal)
                    SetDirty(true);
            }
        }
    }

    internal C1Icon HeaderIcon
    {
        get { return _icon; }
        set
        {
            // Pushes the icon to the header only on an actual change, so reassigning the same icon
            // does no header work.
            if (_icon != value)
            {
                _icon = value;
                _buttonBar.SetHeaderIcon(value);
            }
        }
    }

    internal string HeaderText
    {
        get { return _buttonBar.HeaderText; }
        set { _buttonBar.HeaderText = value; }
    }

    public string ToolTipText
    {
        get { return _buttonBar.ToolTipText; }
        set { _buttonBar.ToolTipText = value; }
    }
    #endregion

    #region public methods

    public void SetExpandIcons(C1Icon verticalCollapseIcon, C1Icon verticalExpandIcon, C1Icon horizontalExpandIcon, C1Icon horizontalCollapseIcon)
    {
        // Null arguments fall back to the named resource icons; the call at the end re-selects the
        // icon, so an already expanded page shows its new icon at once.
        _collapseIcon = verticalCollapseIcon ?? AccordionResources.Icons["VerticalCollapseIcon"];
        _expandIcon =  verticalExpandIcon ?? AccordionResources.Icons["VerticalExpandIcon"];
        _hExpandIcon = horizontalExpandIcon ?? AccordionResources.Icons["HorizontalExpandIcon"];
        _hCollapseIcon = horizontalCollapseIcon ?? AccordionResources.Icons["HorizontalCollapseIcon"];
        SetExpandButtonIcon(_expanded);
    }

    public void SetCloseIcon(C1Icon closeIcon)
    {
        // A null argument falls back to the resource close icon, which the header receives through
        // SetCollapseIcon.
        _closeIcon = closeIcon ?? AccordionResources.Icons["CloseIcon"];
        _buttonBar.SetCollapseIcon(_closeIcon);
    }

    internal void SetHeaderFlag(bool isSelected)
    {
        _buttonBar.IsSelected = isSelected;
    }

    internal void ApplyIconVisibility(HeaderSection subject, bool show)
    {
        switch (subject)
        {
            case HeaderSection.Icon:
                // Each case resolves the same way: ShowAlways gives true, HideAlways gives false,
                // any other mode uses show. For example, a mode that is neither, with show false,
                // hides the icon.
                _buttonBar.ShowIcon = _iconsDisplayMode == IconsDisplayMode.ShowAlways ? true : _iconsDisplayMode == IconsDisplayMode.HideAlways ? false : show;
                break;
            case HeaderSection.CloseButton:
                _buttonBar.CollapseButtonVisible = _closeIconsDisplayMode == IconsDisplayMode.ShowAlways ? true : _closeIconsDisplayMode == IconsDisplayMode.HideAlways ? false : show;
                break;
            case HeaderSection.ExpandButton:
                _buttonBar.IconVisible = _expandIconsDisplayMode == IconsDisplayMode.ShowAlways ? true : _expandIconsDisplayMode == IconsDisplayMode.HideAlways ? false : show;
                break;
        }
        // Repaints the header so the visibility change shows without waiting for a layout pass.
        _buttonBar.Invalidate();
    }

    #region icon display order

    /// <summary>
    /// Sets the header's corner radii from param. When collapsed, all four corners use param; when
    /// expanded, two corners are set to zero, and which two depends on _direction.
    /// </summary>
    internal void ApplyCorners(int param)
    {
        if (_buttonBar == null || _buttonBar.Style == null)
            return;

        // Missing Hot and Disabled styles are created so the corners can be copied into them below
        // and hover or disabled painting keeps the same shape.
        if (_buttonBar.Style.Hot == null)
            _buttonBar.Style.Hot = new Style();

        if (_buttonBar.Style.Disabled == null)
            _buttonBar.Style.Disabled = new Style();

        switch (_direction)
        {
            case ExpandDirection.Down:
                _buttonBar.Style.Corners = _expanded ? new Corners(param, param, 0, 0) : new Corners(param);
                break;
            case ExpandDirection.Up:
                _buttonBar.Style.Corners = _expanded ? new Corners(0, 0, param, param) : new Corners(param);
                break;
            case ExpandDirection.Left:
                _buttonBar.Style.Corners = _expanded ? new Corners(0, param, 0, param) : new Corners(param);
                break;
            case ExpandDirection.Right:
                _buttonBar.Style.Corners = _expanded ? new Corners(param, 0, param, 0) : new Corners(param);
                break;
        }
        // The Hot and Disabled states share the same Corners value as the normal state.
        _buttonBar.Style.Hot.Corners = _buttonBar.Style.Corners;
        _buttonBar.Style.Disabled.Corners = _buttonBar.Style.Corners;
        _buttonBar.SetDirty(true);
    }

    public IconsDisplayMode IconsMode
    {
        get { return _iconsDisplayMode; }
        set
        {
            if (_iconsDisplayMode != value)
            {
                _iconsDisplayMode = value;
                // GetShownIcon applies the same ShowAlways or HideAlways override and otherwise
                // reads the accordion's PageSettings flag, so the header reflects both the page
                // mode and the accordion default.
                ApplyIconVisibility(HeaderSection.Icon, GetShownIcon(HeaderSection.Icon, value));
            }
        }
    }

    public IconsDisplayMode ExpandIconMode
    {
        get { return _expandIconsDisplayMode; }
        set
        {
            if (_expandIconsDisplayMode != value)
            {
                _expandIconsDisplayMode = value;
                ApplyIconVisibility(HeaderSection.ExpandButton, GetShownIcon(HeaderSection.ExpandButton, value));
            }
        }
    }

    public IconsDisplayMode CloseButtonMode
    {
        get { return _closeIconsDisplayMode; }
        set
        {
            if (_closeIconsDisplayMode != value)
            {
                _closeIconsDisplayMode = value;
                ApplyIconVisibility(HeaderSection.CloseButton, GetShownIcon(HeaderSection.CloseButton, value));
            }
        }
    }

    /// <summary>
    /// Returns the visibility a section should start with under a mode. For example, HideAlways
    /// returns false even if PageSettings.ShowCloseButton is true.
    /// </summary>
    private bool GetShownIcon(HeaderSection subject, IconsDisplayMode iconsDisplayMode)
    {
        if (iconsDisplayMode == IconsDisplayMode.ShowAlways)
            return true;
        if (iconsDisplayMode == IconsDisplayMode.HideAlways)
            return false;

        switch (subject)
        {
            case HeaderSection.Icon:
                return _page.Accordion.PageSettings.ShowIcon;
            case HeaderSection.ExpandButton:
                return _page.Accordion.PageSettings.ShowExpandIcon;
            case HeaderSection.CloseButton:
                return _page.Accordion.PageSettings.ShowCloseButton;
        }

        // Reached only for a section outside the three handled cases.
        return false;
    }

    #endregion

    public bool IsExpanded
    {
        get { return _expanded; }
        set
        {
            if (_expanded != value)
            {
                _expanded = value;
                // Refreshes the expand icon, the header corners and the page's dirty flag, so a
                // toggle is repainted and re-measured on the next Layout.
                SetExpandButtonIcon(value);
            }
        }
    }

    /// <summary>
    /// Only stores the flag; ApplyTheme reads it to layer the ActivePage style, so a new value
    /// takes effect on the next theme application.
    /// </summary>
    internal bool ApplyActivePageStyle
    {
        get { return _isActivePage; }
        set { _isActivePage = value; }  
    }

    #region internal method
    /// <summary>
    /// Assigning this only stores the value, with no re-docking or relayout; SetExpandDirection
    /// sets orientation together with docking.
    /// </summary>
    internal  Orientation PanelOrientation 
    { 
        get { return _orientation; }
        set { _orientation = value; }
    }          

    internal ExpandDirection PanelExpandDirection
    {
        get { return _direction; }
        set { _direction = value; }
    }

    /// <summary>
    /// Maps direction and state to an icon: Down shows the collapse icon when expanded, Up reverses
    /// that, Left shows the horizontal expand icon when expanded, and Right shows the horizontal
    /// collapse icon. The corners are then reapplied using the page's current top-left radius.
    /// </summary>
    private void SetExpandButtonIcon(bool expanded)
    {
        switch (_direction)
        {
            case ExpandDirection.Down:
                _buttonBar.SetIcon(expanded ? _collapseIcon : _expandIcon);
                break;
            case ExpandDirection.Up:
                _buttonBar.SetIcon(expanded ? _expandIcon : _collapseIcon);
                break;
            case ExpandDirection.Left:
                _buttonBar.SetIcon(expanded ? _hExpandIcon : _hCollapseIcon);
                break;
            case ExpandDirection.Right:
                _buttonBar.SetIcon(expanded ? _hCollapseIcon : _hExpandIcon);
                break;
        }
        // refresh the corner radiu
        ApplyCorners(Style.Corners.LeftTop);
        SetDirty(true);
    }

    /// <summary>
    /// With onlyWhenDirectChange false, the header's docking, position, icon and corners are
    /// reapplied even if the direction is unchanged.
    /// </summary>
    public void SetExpandDirection(ExpandDirection direction, bool onlyWhenDirectChange = true)
    {
        if (direction == _direction && onlyWhenDirectChange)
            return;

        switch(direction)
        {
            case ExpandDirection.Down:
                _orientation = Orientation.Vertical;
                // Down and Up both use HeaderPosition.Top; they differ only in docking the header
                // at the top or the bottom and in swapping the icons.
                _buttonBar.SetHeaderPosition(HeaderPosition.Top);
                _buttonBar.SetIcon(_expanded ? _collapseIcon : _expandIcon);
                SetDock(_buttonBar, DockStyle.Top);
                break;
            case ExpandDirection.Up:
                _orientation = Orientation.Vertical;
                _buttonBar.SetHeaderPosition(HeaderPosition.Top);
                _buttonBar.SetIcon(_expanded ? _expandIcon : _collapseIcon);
                SetDock(_buttonBar, DockStyle.Bottom);
                break;
            case ExpandDirection.Left:
                // Horizontal directions dock the header on the side opposite the expansion, so
                // Left docks it on the right with a right header position.
                _orientation = Orientation.Horizontal;
                _buttonBar.SetHeaderPosition(HeaderPosition.Right);
                _buttonBar.SetIcon(_expanded ? _hExpandIcon : _hCollapseIcon);
                SetDock(_buttonBar, DockStyle.Right);
                break;
            case ExpandDirection.Right:
                _orientation = Orientation.Horizontal;
                _buttonBar.SetHeaderPosition(HeaderPosition.Left);
                _buttonBar.SetIcon(_expanded ? _hCollapseIcon : _hExpandIcon);
                SetDock(_buttonBar, DockStyle.Left);
                break;
        }
        ApplyCorners(Style.Corners.LeftTop);
        _direction = direction;
        // The owning page recomputes its bounds because the orientation, and with it the expanded
        // size that counts, may have changed.
        _page.UpdateBounds();
        SetDirty(true);
    }

    internal bool IsRightToLeft
    {
        get { return _rightToLeft; }
        set
        {
            if (_rightToLeft != value)
            {
                _rightToLeft = value;
                // Only the header receives this flag; the mirroring in LayoutChildren reads the
                // inherited RightToLeft property instead.
                _buttonBar.RightToLeft = _rightToLeft;
                SetDirty(true);
            }
        }
    }

    internal void ApplyTheme(BaseThemeProvider provider, bool isActivePage, int dpi)
    {
        // The current theme must be an AccordionStyles, otherwise this cast throws
        // InvalidCastException.
        AccordionStyles accordionStyle = (AccordionStyles)provider.CurrentTheme;

        // apply to style
        if(Style.Hot == null)
            Style.Hot = new Style();
        
        if(Style.Disabled == null)
            Style.Disabled = new Style();
        
        // The Pages style is applied first and ActivePage on top of it, so active-page values win
        // where both set a property.
        accordionStyle.Pages.ApplyToStyle(Style);
        
        if(_isActivePage)
            accordionStyle.ActivePage.ApplyToStyle(Style);

        // Page corners are limited to half of the header size
        int hHeightRadius = Math.Min(accordionStyle.Pages.Corners, _buttonBar.Height / 2);
        // A radius can be at most half the header's shorter side. For example, a theme radius of 8
        // on a 10-pixel-tall header gives min(8,5) = 5, while a 30-by-200 header keeps 8.
        int hWidthRadius = Math.Min(accordionStyle.Pages.Corners, _buttonBar.Width / 2);

        int radius = Math.Min(hHeightRadius, hWidthRadius);
        Style.Corners = radius;
        ApplyCorners(radius);

        // Every state style, including the default, is scaled so hover and disabled painting match
        // the normal style at this dpi.
        DpiHelper.ScaleToDPI(Style, dpi);
        DpiHelper.ScaleToDPI(Style.Hot, dpi);
        DpiHelper.ScaleToDPI(Style.Disabled, dpi);
        DpiHelper.ScaleToDPI(Style.DefaultStyle, dpi);

        // The header is themed separately and is told whether this page is active.
        _buttonBar.ApplyTheme(provider, true, dpi, _isActivePage);

        // The owning page takes its font and fore colour from the themed style.
        OwnerPage.Font = Style.Font;
        OwnerPage.ForeColor = Style.ForeColor;

        Invalidate();
    }
#endregion

    #endregion
    #region protected method
    #region layout logic
    /// <summary>
    /// Does work only when dirty. It first stretches the header across the inner cross size of the
    /// parent AccordionLayout. For example, a pane 300 wide with a border of 2 and padding of 10
    /// gives 288, and a page margin of 4 plus a border of 2 leaves a 282-wide header.
    /// </summary>
    public override void Layout(System.Drawing.Graphics g)
    {
        if(IsDirty)
        {
            AccordionLayout navPane = GetParent<AccordionLayout>();

            // relayout bounds
            int barHeight, barWidth, barRadius;
            if (_orientation == Orientation.Horizontal)
            {
                _buttonBar.AutoWidth = true;
                _buttonBar.AutoHeight = false;
                int cHeight = navPane.Height - navPane.Style.Border.Height - navPane.Style.Padding.Height;
                _buttonBar.Height = cHeight - this.Style.Margins.Height - this.Style.Border.Height;
            }
            else
            {
                _buttonBar.AutoWidth = false;
                _buttonBar.AutoHeight = true;
                int cWidth = navPane.Width - navPane.Style.Border.Width - navPane.Style.Padding.Width;
                _buttonBar.Width = cWidth - this.Style.Margins.Width - this.Style.Border.Width;
            }

            // refresh styles
            int cornerConsiderWidth = OwnerPage.Accordion.Styles.Pages.Corners;
            // Applies the same half-of-header limit as ApplyTheme, but reads the radius from the
            // accordion's Styles.Pages rather than from the theme.
            barHeight = Math.Min(cornerConsiderWidth, _buttonBar.Height / 2);
            barWidth = Math.Min(cornerConsiderWidth, _buttonBar.Width / 2);
            barRadius = Math.Min(barHeight, barWidth);
            Style.Corners = new Corners(barRadius);
            ApplyCorners(barRadius);

            base.Layout(g);
        }
    }

    /// <summary>
    ///  iterate the elements from up(or left) to down(or right)
    ///  process the Top/Bottom/Left/Right collections into CaptionPart Walking
    /// </summary>
    protected override void LayoutChildren(Graphics g)
    {
        // Absolute Size of DockedBar
        Size stackRequested = Size.Empty;
        
        // Measures the visible children: Top or Bottom stacks add height and keep the widest
        // width, Left or Right stacks add width, and Fill only widens. For example, a 282x30
        // header docked at the top gives 282x30.
        for (int i = Children.Count - 1; i >= 0; i--)
        {
            Element child = Children[i];

            // get the bound of the most outside bounds during iteration
            if (child.Visible)
            {
                // Auto-sized children are marked dirty each pass so they are re-measured before
                // their size is added.
                if (child.AutoSize)
                {
                    child.SetDirty();
                }
                if (child.IsDirty)
                {
                    child.Layout(g);
                }

                switch (GetDock(child))
                {
                    case DockStyle.Top:
                    case DockStyle.Bottom:
                        stackRequested.Height += child.Height;
                        stackRequested.Width = Math.Max(stackRequested.Width, child.Width);
                        break;
                    case DockStyle.Left:
                    case DockStyle.Right:
                        stackRequested.Width += child.Width;
                        stackRequested.Height = Math.Max(stackRequested.Height, child.Height);
                        break;
                    case DockStyle.Fill:
                        stackRequested.Width = Math.Max(stackRequested.Width, child.Width);
                        stackRequested.Height = Math.Max(stackRequested.Height, child.Height);
                        break;
                }
            }
        }

        Size requested = stackRequested;

        // Adds the content area in the orientation's axis. Continuing the example, an expanded
        // vertical page with ExpandedHeight 200 requests 282x230.
        if (IsExpanded == true)
        {
            if (_orientation == Orientation.Vertical)
            {
                requested.Height += ExpandedHeight;
            }
            else
            {
                requested.Width += ExpandedWidth;
            }
        }

        base.SizeToContent(g, false, requested);

        // Content bounds after sizing; each edge-docked child below consumes a strip of this
        // rectangle.
        Rectangle cb = ContentBounds;

        // Stack Fix
        foreach (Element child in Children)
        {
            if (child.Visible)
            {
                Rectangle rc = cb;

                // Each child's strip is clamped to the space still left, so a child larger than
                // the remainder cannot extend past the content bounds.
                int stackLength = Math.Min(child.Height, cb.Height);
                int stackWidth = Math.Min(child.Width, cb.Width);
                
                DockStyle dock = GetDock(child);
                // Right-to-left swaps only Left and Right docks; Top, Bottom and Fill are
                // unchanged.
                if (RightToLeft)
                {
                    if (dock == DockStyle.Left)
                    {
                        dock = DockStyle.Right;
                    }
                    else if (dock == DockStyle.Right)
                    {
                        dock = DockStyle.Left;
                    }
                }
                switch (dock)
                {
                    case DockStyle.Fill:
                    {
                        // Fill children are skipped here and placed after every edge child has
                        // taken its strip.
                        continue;
                    }
                    case DockStyle.Top:
                    {
                        // The strip is cut from the top. For example, with cb at (0,0,282,230) and
                        // a 30-tall header, the header gets (0,0,282,30) and cb becomes
                        // (0,30,282,200).
                        rc.Height = stackLength;
                        cb.Y += stackLength;
                        cb.Height -= stackLength;
                        break;
                    }
                    case DockStyle.Bottom:
                    {
                        // The strip is cut from the bottom; Y stays unchanged because only the
                        // height shrinks.
                        rc.Y = cb.Bottom - stackLength;
                        rc.Height = stackLength;
                        cb.Height -= stackLength;
                        break;
                    }
                    case DockStyle.Left:
                    {
                        rc.Width = stackWidth;
                        cb.X += stackWidth;
                        cb.Width -= stackWidth;
                        break;
                    }
                    case DockStyle.Right:
                    {
                        // The strip is cut from the right; X stays unchanged because only the
                        // width shrinks.
                        rc.X = cb.Right - stackWidth;
                        rc.Width = stackWidth;
                        cb.Width -= stackWidth;
                        break;
                    }
                }
                child.SetBounds(g, rc);
            }
        }

        // Fill Fix
        foreach (Element child in Children)
        {
            // Every visible Fill child receives the whole remaining rectangle, so several Fill
            // children would overlap.
            if (child.Visible && GetDock(child) == DockStyle.Fill)
            {
                child.SetBounds(g, cb);
            }
        }
    }


    #endregion
    #endregion

    #region page layout

    internal AccordionPageProvider PageLayout
    {
        get { return _pageLayout; }
        set { _pageLayout = value; }
    }

    /// <summary>
    /// Creates the provider once. It is attached only when the accordion is not initializing;
    /// otherwise it is created but left unattached here.
    /// </summary>
    internal void EnsurePageLayout()
    {
        if(PageLayout==null)
        {
           
            PageLayout = new AccordionPageProvider(this.OwnerPage, OwnerPage.Accordion.AccessibilityProvider);
            if (OwnerPage.Accordion != null && !OwnerPage.Accordion.IsInitializing)
            {
                PageLayout.Attach();
            }

        }

    }

    /// <summary>
    /// Re-raises a header click as PageHeaderClick with this page as sender, as the constructor's
    /// handler does.
    /// </summary>
    private void OnHeaderClick(object s, PageHeaderClickEventArgs e)
    {
        if (PageHeaderClick != null)
        {
            PageHeaderClick(this, e);
        }
    }


    #endregion
}
