/// <summary>
/// Header strip of an accordion page: a dock panel with a collapse button docked to one edge and a
/// content element filling the rest. The constructor routes both children's clicks into the
/// HeaderClick delegate, which outside code joins through HeaderClicked. Text, tooltip, icon and
/// visibility properties forward to the content or the button. ApplyTheme copies the accordion's
/// header styles onto this element and both children, then scales them for the given DPI.
/// OnStateChanged recolors the content's icon host from the owning accordion's styles, and
/// SetHeaderPosition and right-to-left changes re-dock the collapse button.
/// </summary>
internal class PageHeader : C1.Framework.DockPanel, C1.Framework.IToolTipElement
{
    private HeaderPosition position;

    private bool isSelected;

    private readonly PageHeaderButtonElement collapseButton;

    private readonly PageHeaderContent headerContent;

    /// <summary>
    /// Backing delegate for HeaderClicked. It is null while no handler is attached, which both
    /// click handlers check before raising.
    /// </summary>
    private System.EventHandler<C1.Win.Accordion.PageHeaderClickEventArgs> HeaderClick;

    /// <summary>
    /// Stays null until EnsureHeaderController finds a parent page whose accordion exists and has
    /// finished initializing.
    /// </summary>
    private PageCloseButtonProvider headerController;

    public PageHeader()
    {
        this.headerContent = new PageHeaderContent();
        this.collapseButton = new PageHeaderButtonElement();
        // A fresh Style is needed because ApplyTheme creates Hot and Disabled sub-styles on it and
        // copies corners into them.
        this.Style = new C1.Framework.Style();
        // The collapse button goes in first, docked Right as in the Top case of UpdateDocking, and
        // the content fills the space that remains.
        this.AddChild(this.CollapseButton, System.Windows.Forms.DockStyle.Right);
        this.AddChild(this.HeaderContent, System.Windows.Forms.DockStyle.Fill);
        // Clicking the content reports Expand and clicking the collapse button reports Close. Both
        // read ParentPage.OwnerPage, so the header must sit inside an AccordionPage when clicked.
        this.HeaderContent.Click += delegate (object s, System.EventArgs e)
        {
            if (this.HeaderClick != null)
            {
                this.HeaderClick(this, new C1.Win.Accordion.PageHeaderClickEventArgs(this.ParentPage.OwnerPage, C1.Win.Accordion.HeaderClickType.Expand));
            }
        };
        this.CollapseButton.Click += delegate (object s, System.EventArgs e)
       {
           if (this.HeaderClick != null)
           {
               this.HeaderClick(this, new C1.Win.Accordion.PageHeaderClickEventArgs(this.ParentPage.OwnerPage, C1.Win.Accordion.HeaderClickType.Close));
           }
       };
        // Only the collapse button is made focusable here.
        this.CollapseButton.Focusable = true;
    }

    public string HeaderText
    {
        get
        {
            return this.HeaderContent.Text;
        }

        set
        {
            this.HeaderContent.Text = value;
        }
    }

    public string ToolTipText
    {
        get
        {
            return this.HeaderContent.ToolTipText;
        }

        set
        {
            this.HeaderContent.ToolTipText = value;
        }
    }

    /// <summary>
    /// Only the direct parent counts, unlike EnsureHeaderController, which searches up the tree
    /// with GetParentOfType.
    /// </summary>
    private AccordionPage ParentPage
    {
        get
        {
            return this.Parent as AccordionPage;
        }
    }

    internal PageHeaderButtonElement CollapseButton
    {
        get
        {
            return this.collapseButton;
        }
    }

    internal PageHeaderContent HeaderContent
    {
        get
        {
            return this.headerContent;
        }
    }

    /// <summary>
    /// Sets the content's header icon (the icon panel), while SetIcon below sets the button
    /// panel.
    /// </summary>
    public void SetHeaderIcon(C1.Framework.C1Icon icon)
    {
        this.HeaderContent.SetIcon(icon);
    }

    /// <summary>
    /// Forwards to the button panel, the same StackPanel that IconHost returns and OnStateChanged
    /// recolors.
    /// </summary>
    public void SetIcon(C1.Framework.C1Icon icon)
    {
        this.HeaderContent.SetButtonPanelIcon(icon);
    }

    public void SetCollapseIcon(C1.Framework.C1Icon icon)
    {
        this.CollapseButton.SetIcon(icon);
    }

    /// <summary>
    /// ShowIcon maps to the content's IconVisible, whereas this class's own IconVisible maps to
    /// ButtonPanelVisible.
    /// </summary>
    public bool ShowIcon
    {
        get
        {
            return this.HeaderContent.IconVisible;
        }

        set
        {
            this.HeaderContent.IconVisible = value;
        }
    }

    public bool IconVisible
    {
        get
        {
            return this.HeaderContent.ButtonPanelVisible;
        }

        set
        {
            this.HeaderContent.ButtonPanelVisible = value;
        }
    }

    public bool CollapseButtonVisible
    {
        get
        {
            return this.CollapseButton.Visible;
        }

        set
        {
            this.CollapseButton.Visible = value;
        }
    }

    public bool IsSelected
    {
        get
        {
            return this.isSelected;
        }

        set
        {
            // An unchanged value returns early, so the content is marked dirty only on a real
            // change.
            if (this.isSelected == value)
            {
                return;
            }

            this.isSelected = value;
            if (this.HeaderContent != null)
            {
                // The icon host's colors, which depend on IsSelected, are set in OnStateChanged,
                // not here.
                this.HeaderContent.SetDirty();
            }
        }
    }

    public event System.EventHandler<C1.Win.Accordion.PageHeaderClickEventArgs> HeaderClicked
    {
        add
        {
            // Lock-free add: combine with a snapshot, then publish only if the field still holds
            // that snapshot, otherwise retry with the newer value. This way concurrent adds are
            // not lost.
            System.EventHandler<C1.Win.Accordion.PageHeaderClickEventArgs> current = this.HeaderClick;
            System.EventHandler<C1.Win.Accordion.PageHeaderClickEventArgs> original;
            do
            {
                original = current;
                System.EventHandler<C1.Win.Accordion.PageHeaderClickEventArgs> combined = System.Delegate.Combine(original, value) as System.EventHandler<C1.Win.Accordion.PageHeaderClickEventArgs>;
                current = System.Threading.Interlocked.CompareExchange(ref this.HeaderClick, combined, original);
            }
            while (current != original);
        }

        remove
        {
            // Same compare-and-swap loop as add, using Delegate.Remove; removing a handler that is
            // not attached leaves the list unchanged.
            System.EventHandler<C1.Win.Accordion.PageHeaderClickEventArgs> current = this.HeaderClick;
            System.EventHandler<C1.Win.Accordion.PageHeaderClickEventArgs> original;
            do
            {
                original = current;
                System.EventHandler<C1.Win.Accordion.PageHeaderClickEventArgs> reduced = System.Delegate.Remove(original, value) as System.EventHandler<C1.Win.Accordion.PageHeaderClickEventArgs>;
                current = System.Threading.Interlocked.CompareExchange(ref this.HeaderClick, reduced, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Re-docks the collapse button, since the Left and Right positions choose Top or Bottom from
    /// RightToLeft.
    /// </summary>
    protected override void OnRightToLeftChanged()
    {
        this.UpdateDocking();
    }

    protected override void OnStateChanged(C1.Framework.Element.ElementFlags flags)
    {
        // Base handling runs first. The recoloring below needs the content, its icon host and an
        // owning accordion, and returns without change if any is missing.
        base.OnStateChanged(flags);
        if (this.HeaderContent == null)
        {
            return;
        }

        C1.Framework.StackPanel iconHost = this.HeaderContent.IconHost;
        C1.Win.Accordion.C1Accordion accordion = this.ParentPage?.OwnerPage?.Accordion;
        if (accordion == null || iconHost == null)
        {
            return;
        }

        // Within each branch hot wins over disabled, and disabled over default. Example: a
        // selected header that is both hot and disabled takes the Header.Hot colors.
        if (this.IsSelected)
        {
            if (this.IsHot)
            {
                iconHost.Style.BackColor = accordion.Styles.Pages.Header.Hot.BackColor;
                iconHost.Style.ForeColor = accordion.Styles.Pages.Header.Hot.ForeColor;
                return;
            }
            else if (!this.Enabled)
            {
                iconHost.Style.BackColor = accordion.Styles.Pages.Header.Disabled.BackColor;
                iconHost.Style.ForeColor = accordion.Styles.Pages.Header.Disabled.ForeColor;
                return;
            }

            iconHost.Style.BackColor = accordion.Styles.Pages.Header.Default.BackColor;
            iconHost.Style.ForeColor = accordion.Styles.Pages.Header.Default.ForeColor;
            return;
        }

        // An unselected header uses the HeaderButton colors instead of the header's own.
        if (this.IsHot)
        {
            iconHost.Style.BackColor = accordion.Styles.Pages.Header.HeaderButton.Hot.BackColor;
            iconHost.Style.ForeColor = accordion.Styles.Pages.Header.HeaderButton.Hot.ForeColor;
            return;
        }
        else if (!this.Enabled)
        {
            iconHost.Style.BackColor = accordion.Styles.Pages.Header.HeaderButton.Disabled.BackColor;
            iconHost.Style.ForeColor = accordion.Styles.Pages.Header.HeaderButton.Disabled.ForeColor;
            return;
        }

        iconHost.Style.BackColor = accordion.Styles.Pages.Header.HeaderButton.Default.BackColor;
        iconHost.Style.ForeColor = accordion.Styles.Pages.Header.HeaderButton.Default.ForeColor;
    }

    internal void ApplyTheme(C1.Win.Themes.BaseThemeProvider themeProvider, bool enabled, int dpi, bool isActive = false)
    {
        // Precondition: the provider's current theme must be AccordionStyles, or the cast throws.
        C1.Win.Accordion.Styles.AccordionStyles styles = (C1.Win.Accordion.Styles.AccordionStyles)themeProvider.CurrentTheme;
        // Hot and Disabled are created before corners are copied, so both sub-styles share the
        // base style's corners.
        if (this.Style.Hot == null)
        {
            this.Style.Hot = new C1.Framework.Style();
        }

        if (this.Style.Disabled == null)
        {
            this.Style.Disabled = new C1.Framework.Style();
        }

        this.Style.Hot.Corners = this.Style.Corners;
        this.Style.Disabled.Corners = this.Style.Corners;
        // Page header values go first and active-page values are applied after them, so they take
        // precedence wherever they set a value.
        styles.Pages.Header.ApplyToStyle(this.Style);
        if (isActive)
        {
            styles.ActivePage.Header.ApplyToStyle(this.Style);
        }

        // Both children are themed before this element's styles are scaled. The content scales its
        // own styles inside its ApplyTheme.
        this.CollapseButton.ApplyTheme(themeProvider, enabled, dpi, isActive);
        this.HeaderContent.ApplyTheme(themeProvider, enabled, dpi, isActive);
        C1.Win.Util.DpiHelper.ScaleToDPI(this.Style, dpi);
        // Scales the shared Style.DefaultStyle as well, not only this header's own styles.
        C1.Win.Util.DpiHelper.ScaleToDPI(C1.Framework.Style.DefaultStyle, dpi);
        C1.Win.Util.DpiHelper.ScaleToDPI(this.Style.Hot, dpi);
        C1.Win.Util.DpiHelper.ScaleToDPI(this.Style.Disabled, dpi);
        this.SetDirty(true);
    }

    internal void SetHeaderPosition(HeaderPosition newPosition)
    {
        // The same position returns early, so content position and docking change only on a real
        // change.
        if (this.position == newPosition)
        {
            return;
        }

        this.position = newPosition;
        // The content is updated first; its Position setter re-docks its own panels and resets the
        // text direction.
        this.HeaderContent.Position = newPosition;
        this.UpdateDocking();
    }

    private void UpdateDocking()
    {
        // Any position other than Top, Left or Right leaves the docking as it was, but Invalidate
        // still runs.
        switch (this.position)
        {
            case HeaderPosition.Top:
                this.SetDock(this.CollapseButton, System.Windows.Forms.DockStyle.Right);
                this.SetDock(this.HeaderContent, System.Windows.Forms.DockStyle.Fill);
                break;
            case HeaderPosition.Left:
                // Left puts the button at Top, or at Bottom when right-to-left, and Right reverses
                // that. This matches what the content's GetDock picks for its button panel.
                this.SetDock(this.CollapseButton, this.RightToLeft ? System.Windows.Forms.DockStyle.Bottom : System.Windows.Forms.DockStyle.Top);
                this.SetDock(this.HeaderContent, System.Windows.Forms.DockStyle.Fill);
                break;
            case HeaderPosition.Right:
                this.SetDock(this.CollapseButton, this.RightToLeft ? System.Windows.Forms.DockStyle.Top : System.Windows.Forms.DockStyle.Bottom);
                this.SetDock(this.HeaderContent, System.Windows.Forms.DockStyle.Fill);
                break;
        }

        this.Invalidate();
    }

    internal PageCloseButtonProvider HeaderController
    {
        get
        {
            return this.headerController;
        }

        set
        {
            this.headerController = value;
        }
    }

    internal void EnsureHeaderController()
    {
        // Creates the provider only once; later calls keep the existing one.
        if (this.HeaderController == null)
        {
            AccordionPage parentPage = this.GetParentOfType(typeof(AccordionPage)) as AccordionPage;
            // Skipped while the accordion is missing or still initializing, so a later call must
            // retry after initialization ends.
            if (parentPage != null && parentPage.OwnerPage.Accordion != null
                                   && parentPage.OwnerPage.Accordion.IsInitializing == false)
            {
                this.HeaderController = new PageCloseButtonProvider(parentPage.OwnerPage, parentPage.PageLayout);
            }
        }
    }
}
