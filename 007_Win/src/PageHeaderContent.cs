/// <summary>
/// Header body for one accordion page: a dock panel holding an button panel, a icon panel and, once
/// created, a text element that fills the remaining space.
/// </summary>
internal class PageHeaderContent : PageHeaderButtonElement
{
    /// <summary>
    /// Single child of this element. It holds the button panel, the icon panel and any text
    /// element, which GetTextElement finds by scanning it.
    /// </summary>
    private C1.Framework.DockPanel dockPanel;

    /// <summary>
    /// Holds the optional icon from SetButtonPanelIcon. IconHost exposes it, and
    /// PageHeader.OnStateChanged recolors it.
    /// </summary>
    private C1.Framework.StackPanel buttonPanel;

    /// <summary>
    /// Holds the header icon from SetIcon; GetDock(HeaderSection.Icon) chooses its side.
    /// </summary>
    private C1.Framework.StackPanel iconPanel;

    private C1.Framework.StackPanel contentPanel;

    /// <summary>
    /// Icon element in the button panel; null until SetButtonPanelIcon receives a non-null icon.
    /// </summary>
    private C1.Framework.IconElement icon;

    /// <summary>
    /// Defaults to false, so an icon created before ButtonPanelVisible is set starts hidden.
    /// </summary>
    private bool iconVisible;

    /// <summary>
    /// Drives both GetDock and Layout; Layout treats every position other than Top as a vertical
    /// header.
    /// </summary>
    private HeaderPosition position;

    public PageHeaderContent()
    {
        // Gives this element its own Style, on which ApplyTheme later sets font and alignment.
        base.Style = new C1.Framework.Style();
        this.dockPanel = new C1.Framework.DockPanel(new C1.Framework.Style());
        this.buttonPanel = new C1.Framework.StackPanel(new C1.Framework.Style());
        this.iconPanel = new C1.Framework.StackPanel(new C1.Framework.Style());
        // Stretches in both directions; Layout sets one dimension and auto-sizes the other.
        this.contentPanel = new C1.Framework.StackPanel(new C1.Framework.Style() { VerticalAlignment = C1.Framework.Alignment.Stretch, HorizontalAlignment = C1.Framework.Alignment.Stretch });
        // The button panel and icon panel dock to opposite edges chosen by GetDock, so their sides
        // swap with header position and right-to-left layout.
        this.dockPanel.AddChild(this.buttonPanel, this.GetDock(HeaderSection.ExpandButton));
        this.dockPanel.AddChild(this.iconPanel, this.GetDock(HeaderSection.Icon));
        // Only dockPanel is a direct child; everything else lives inside it.
        this.Children.Add(this.dockPanel);
    }

    public override C1.Framework.TextElement GetTextElement(bool create)
    {
        // Returns the first TextElement among dockPanel's children, so repeated calls with create
        // true add at most one.
        foreach (object child in this.dockPanel.Children)
        {
            C1.Framework.TextElement textElement = child as C1.Framework.TextElement;
            if (textElement != null)
            {
                return textElement;
            }
        }

        if (create)
        {
            C1.Framework.TextElement newTextElement = new C1.Framework.TextElement(new C1.Framework.Style());
            // Added after the two panels with Fill, so it takes the space they leave.
            this.dockPanel.AddChild(newTextElement, System.Windows.Forms.DockStyle.Fill);
            return newTextElement;
        }

        // With create false and no text element yet, the method returns null without adding one.
        return null;
    }

    public override void Layout(System.Drawing.Graphics graphics)
    {
        // Does nothing while the element is clean, so size changes take effect only after
        // SetDirty.
        if (base.IsDirty)
        {
            int iconsWidth = 0;
            int iconsHeight = 0;
            System.Drawing.Size iconSize = base.ScaleToDeviceDPI(AccordionResources.IconSize);
            // Padding of the parent element's style, scaled to device DPI, and subtracted from the
            // text and content sizes below.
            C1.Framework.Thickness parentPadding = base.ScaleToDeviceDPI(base.Parent.Style.Padding);
            C1.Framework.TextElement textElement;
            if (this.icon != null && this.iconVisible)
            {
                C1.Framework.Thickness iconBorder = base.ScaleToDeviceDPI(this.buttonPanel.Style.Border);
                this.icon.Size = iconSize;
                // A Top header fixes each panel's width and lets its height follow the content;
                // Left and Right fix the height instead.
                if (this.position == HeaderPosition.Top)
                {
                    // Width is the icon width plus the panel's border thickness across.
                    this.buttonPanel.Width = iconSize.Width + iconBorder.Width;
                    this.buttonPanel.AutoHeight = true;
                }
                else
                {
                    this.buttonPanel.Height = iconSize.Height + iconBorder.Height;
                    this.buttonPanel.AutoWidth = true;
                }

                // These totals use the icon's own size, not the panel size with its border, so the
                // border is not taken out of the text space.
                iconsWidth = this.icon.Width;
                iconsHeight = this.icon.Height;
            }
            else
            {
                this.buttonPanel.AutoWidth = this.buttonPanel.AutoHeight = true;
            }

            // HeaderIcon and IconVisible come from the base class, and SetIcon stores its new
            // element there.
            if (base.HeaderIcon != null && base.IconVisible)
            {
                base.HeaderIcon.Size = iconSize;
                if (this.position == HeaderPosition.Top)
                {
                    this.iconPanel.Width = iconSize.Width;
                    this.iconPanel.AutoHeight = true;
                }
                else
                {
                    this.iconPanel.Height = iconSize.Height;
                    this.iconPanel.AutoWidth = true;
                }

                // Both icons' sizes add up, and only the sum that matches the orientation is used
                // below.
                iconsWidth += base.HeaderIcon.Width;
                iconsHeight += base.HeaderIcon.Height;
            }
            else
            {
                this.iconPanel.AutoWidth = this.iconPanel.AutoHeight = true;
            }

            textElement = base.GetTextElement();
            if (this.position == HeaderPosition.Top)
            {
                if (textElement != null)
                {
                    // Example for Top: width 200, two 16-pixel icons and a parent padding width of
                    // 8 give a text width of 200 - 32 - 8 = 160 and a content panel width of 200 -
                    // 32 - 16 = 152.
                    textElement.Width = this.Width - iconsWidth - parentPadding.Width;
                    textElement.AutoHeight = true;
                }

                this.contentPanel.Width = this.Width - iconsWidth - (2 * parentPadding.Width);
                this.contentPanel.AutoHeight = true;
            }
            else
            {
                if (textElement != null)
                {
                    // For Left and Right the text is rotated, so height takes the role that width
                    // has in the Top case.
                    textElement.Height = this.Height - iconsHeight - parentPadding.Height;
                    textElement.AutoWidth = true;
                }

                this.contentPanel.Height = this.Height - iconsHeight - (2 * parentPadding.Height);
                this.contentPanel.AutoWidth = true;
            }

            // Base layout runs after all child sizes are set, and only when the element was dirty.
            base.Layout(graphics);
        }
    }

    internal override void ApplyTheme(C1.Win.Themes.BaseThemeProvider themeProvider, bool enabled, int dpi, bool isActive)
    {
        C1.Win.Accordion.Styles.AccordionStyles styles = (C1.Win.Accordion.Styles.AccordionStyles)themeProvider.CurrentTheme;
        // The dock panel is set to stretch to this element on every theme change.
        this.dockPanel.Style.VerticalAlignment = C1.Framework.Alignment.Stretch;
        this.dockPanel.Style.HorizontalAlignment = C1.Framework.Alignment.Stretch;
        base.Style.Font = styles.Pages.Header.Font;
        base.Style.VerticalAlignment = styles.Pages.Header.VerticalAlignment;
        base.Style.HorizontalAlignment = styles.Pages.Header.HorizontalAlignment;
        C1.Win.Util.DpiHelper.ScaleToDPI(base.Style, dpi);
        C1.Framework.TextElement textElement = base.GetTextElement();
        if (textElement != null)
        {
            // The text style gets the theme's HeaderText values, then the header alignment, and is
            // scaled only after both.
            styles.Pages.Header.HeaderText.ApplyToStyle(textElement.Style);
            textElement.Style.VerticalAlignment = styles.Pages.Header.VerticalAlignment;
            textElement.Style.HorizontalAlignment = styles.Pages.Header.HorizontalAlignment;
            C1.Win.Util.DpiHelper.ScaleToDPI(textElement.Style, dpi);
        }

        this.buttonPanel.Style.HorizontalAlignment = styles.Pages.Header.HorizontalAlignment;
        this.buttonPanel.Style.VerticalAlignment = styles.Pages.Header.VerticalAlignment;
        this.buttonPanel.Style.Corners = styles.Pages.Header.HeaderButton.Corners;
        // Hot, Pressed and Disabled are created first so the header button's state styles have
        // targets to be copied into.
        if (this.buttonPanel.Style.Hot == null)
        {
            this.buttonPanel.Style.Hot = new C1.Framework.Style();
        }

        if (this.buttonPanel.Style.Pressed == null)
        {
            this.buttonPanel.Style.Pressed = new C1.Framework.Style();
        }

        if (this.buttonPanel.Style.Disabled == null)
        {
            this.buttonPanel.Style.Disabled = new C1.Framework.Style();
        }

        // Unlike PageHeader.ApplyTheme, the active-page button style is applied before the general
        // one, so where both set a value the general one remains.
        if (isActive)
        {
            styles.ActivePage.Header.HeaderButton.ApplyToStyle(this.buttonPanel.Style);
        }

        styles.Pages.Header.HeaderButton.ApplyToStyle(this.buttonPanel.Style);
        this.iconPanel.Style.HorizontalAlignment = styles.Pages.Header.HorizontalAlignment;
        this.iconPanel.Style.VerticalAlignment = styles.Pages.Header.VerticalAlignment;
        C1.Win.Util.DpiHelper.ScaleToDPI(this.buttonPanel.Style, dpi);
        C1.Win.Util.DpiHelper.ScaleToDPI(this.iconPanel.Style, dpi);
        C1.Win.Util.DpiHelper.ScaleToDPI(this.contentPanel.Style, dpi);
        // Docking is refreshed after the styles are set, and the element is then marked dirty so
        // the next Layout recomputes sizes.
        this.UpdateDocking();
        base.SetDirty(true, true);
    }

    /// <summary>
    /// Replaces the header icon shown in the icon panel; a null icon only removes the current
    /// one. The previous icon element stays in HeaderIcon.
    /// </summary>
    public override void SetIcon(C1.Framework.C1Icon newIcon)
    {
        if (base.HeaderIcon != null)
        {
            // The whole icon panel is cleared, not just the old icon element.
            this.iconPanel.Children.Clear();
        }

        if (newIcon != null)
        {
            base.HeaderIcon = C1.Framework.IconElement.CreateElement(newIcon, new C1.Framework.Style());
            base.HeaderIcon.Visible = base.IconVisible;
            this.iconPanel.Children.Insert(0, base.HeaderIcon);
        }

        base.SetDirty();
    }

    /// <summary>
    /// Same replacement as SetIcon, but for the button panel and its own icon and visibility flag.
    /// </summary>
    public void SetButtonPanelIcon(C1.Framework.C1Icon newIcon)
    {
        if (this.icon != null)
        {
            this.buttonPanel.Children.Clear();
        }

        if (newIcon != null)
        {
            this.icon = C1.Framework.IconElement.CreateElement(newIcon, new C1.Framework.Style());
            this.icon.Visible = this.iconVisible;
            this.buttonPanel.Children.Insert(0, this.icon);
        }

        base.SetDirty();
    }

    /// <summary>
    /// Returns the button panel, not the icon panel; PageHeader.OnStateChanged recolors it.
    /// </summary>
    public C1.Framework.StackPanel IconHost
    {
        get
        {
            return this.buttonPanel;
        }
    }

    public bool ButtonPanelVisible
    {
        get
        {
            return this.iconVisible;
        }

        set
        {
            // The flag is kept even when no icon exists yet, and SetButtonPanelIcon copies it to the next
            // icon it creates.
            this.iconVisible = value;
            if (this.icon != null)
            {
                this.icon.Visible = value;
            }
        }
    }

    /// <summary>
    /// Right-to-left swaps the Top and Bottom sides that GetDock picks for the Left and Right
    /// positions, so docking is recomputed.
    /// </summary>
    protected override void OnRightToLeftChanged()
    {
        this.UpdateDocking();
    }

    internal HeaderPosition Position
    {
        get
        {
            return this.position;
        }

        set
        {
            // Only a real change re-docks.
            if (this.position != value)
            {
                this.position = value;
                this.UpdateDocking();
            }
        }
    }

    private void UpdateDocking()
    {
        // Looks up the text element without creating one.
        C1.Framework.TextElement textElement = base.GetTextElement();
        this.dockPanel.SetDock(this.buttonPanel, this.GetDock(HeaderSection.ExpandButton));
        this.dockPanel.SetDock(this.iconPanel, this.GetDock(HeaderSection.Icon));
        this.dockPanel.SetDock(textElement, System.Windows.Forms.DockStyle.Fill);
        // Left rotates the text by 90 degrees and Right by 270, so vertical text reads in opposite
        // directions on the two sides.
        switch (this.position)
        {
            case HeaderPosition.Top:
                textElement.Style.TextDirection = C1.Framework.TextDirection.Normal;
                break;
            case HeaderPosition.Left:
                textElement.Style.TextDirection = C1.Framework.TextDirection.Rotate90;
                break;
            case HeaderPosition.Right:
                textElement.Style.TextDirection = C1.Framework.TextDirection.Rotate270;
                break;
        }

        // Marks the element dirty so Layout resizes the panels for their new sides.
        base.SetDirty(true);
    }

    /// <summary>
    /// Position Top puts the icon panel Left and the button panel Right. For Right and Left the two panels
    /// go Top and Bottom in opposite pairs, and right-to-left swaps each pair.
    /// </summary>
    private System.Windows.Forms.DockStyle GetDock(HeaderSection section)
    {
        if (section == HeaderSection.ExpandButton)
        {
            switch (this.position)
            {
                case HeaderPosition.Top:
                    return System.Windows.Forms.DockStyle.Right;
                case HeaderPosition.Right:
                    if (!base.RightToLeft)
                    {
                        return System.Windows.Forms.DockStyle.Bottom;
                    }

                    return System.Windows.Forms.DockStyle.Top;
                case HeaderPosition.Left:
                    if (!base.RightToLeft)
                    {
                        return System.Windows.Forms.DockStyle.Top;
                    }

                    return System.Windows.Forms.DockStyle.Bottom;
                // Positions outside Top, Left and Right fall back to the Top docking.
                default:
                    return System.Windows.Forms.DockStyle.Right;
            }
        }
        else if (section == HeaderSection.Icon)
        {
            switch (this.position)
            {
                case HeaderPosition.Top:
                    return System.Windows.Forms.DockStyle.Left;
                case HeaderPosition.Right:
                    if (!base.RightToLeft)
                    {
                        return System.Windows.Forms.DockStyle.Top;
                    }

                    return System.Windows.Forms.DockStyle.Bottom;
                case HeaderPosition.Left:
                    if (!base.RightToLeft)
                    {
                        return System.Windows.Forms.DockStyle.Bottom;
                    }

                    return System.Windows.Forms.DockStyle.Top;
                default:
                    return System.Windows.Forms.DockStyle.Left;
            }
        }

        // A section other than ExpandButton or Icon falls back to Right.
        return System.Windows.Forms.DockStyle.Right;
    }
}
