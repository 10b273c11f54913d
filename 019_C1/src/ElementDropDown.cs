/*
 * Shows an element tree in a pop-up window tied to an anchor element. The constructor wraps the
 * content in an XView inside a single ToolStripControlHost. ShowPopup lays out the content, sizes
 * the host view to it, rebuilds the rounded-corner region and shows the window at PopupLocation,
 * which subclasses can override. A click on the anchor does not auto-close the window, and
 * ApplyStyles updates the corner radius.
 */
using C1.Framework;
using C1.Win.RulesManager.Styles;
using System;
using System.Drawing;
using System.Windows.Forms;

// Drop-down Windows
internal class ElementDropDown : ToolStripDropDown, ElementBehavior, IDisposable
{
    /// <summary>
    /// Corner radius from the theme; 0 leaves the window rectangular, with no clipping region.
    /// </summary>
    private int cornerRadius;
    private XView hostView;
    private Element anchorElement;
    private Element contentElement;

    public ElementDropDown(Element owner, Element view)
    {
        this.AnchorElement = owner;
        this.ContentElement = view;

        this.AutoSize = true;
        this.AutoClose = true;
        this.CanOverflow = true;
        this.DropShadowEnabled = true;
        this.Margin = Padding.Empty;
        this.Padding = Padding.Empty;

        // The host view is not docked; LayoutContent sets its size from the content element.
        var hostControl = new XView()
        {
            BorderStyle = BorderStyle.None,
            Cursor = System.Windows.Forms.Cursors.Default,
            ScrollBars = ScrollBars.None,
            Element = view,
            Dock = DockStyle.None,
            Anchor = AnchorStyles.Top | AnchorStyles.Left,
        };
        this.HostView = hostControl;
        // Zero margin and padding on the host item, as on the drop-down itself, keep the window
        // the size of the content.
        ToolStripControlHost hct = new ToolStripControlHost(this.HostView)
        {
            AutoSize = true,
            AutoToolTip = false,
            Margin = Padding.Empty,
            Padding = Padding.Empty,
        };

        // The radius is still 0 here, so this call clears the region.
        this.UpdateRegion();
        this.Items.Clear();
        this.Items.Add(hct);
    }

    public void ShowPopup()
    {
        // Layout must come before UpdateRegion, because the region is built from the client
        // rectangle, which follows the content size.
        this.LayoutContent();
        this.UpdateRegion();
        this.Show(this.PopupLocation);
    }

    protected virtual void LayoutContent()
    {
        this.ContentElement.Layout();
        this.HostView.Size = this.ContentElement.Size;
    }

    protected XView HostView
    {
        get { return this.hostView; }
        private set { this.hostView = value; }
    }

    /// <summary>
    /// Screen point just below the anchor, shifted by the anchor's left and top margins. For an
    /// anchor at screen (100, 200) that is 30 high, with margins left 4 and top 2, the result is
    /// (104, 232).
    /// </summary>
    protected virtual Point PopupLocation
    {
        get
        {
            var sourceControl = this.AnchorElement.HostControl as XView;
            var bounds = sourceControl.GetBounds(this.AnchorElement);
            bounds = sourceControl.RectangleToScreen(bounds);
            var result = bounds.Location;
            result.Y += AnchorElement.Height;

            if (this.AnchorElement.Style != null)
            {
                result.X += this.AnchorElement.Style.Margins.Left;
                result.Y += this.AnchorElement.Style.Margins.Top;
            }

            return result;
        }
    }

    public Element AnchorElement
    {
        get { return this.anchorElement; }
        private set { this.anchorElement = value; }
    }

    protected Element ContentElement
    {
        get { return this.contentElement; }
        private set { this.contentElement = value; }
    }

    protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
    {
        // A click inside the anchor's screen bounds cancels the automatic close, so the window
        // stays open.
        if (e.CloseReason == ToolStripDropDownCloseReason.AppClicked)
        {
            var sourceControl = this.AnchorElement.HostControl as XView;
            var bounds = sourceControl.GetBounds(this.AnchorElement);
            bounds = sourceControl.RectangleToScreen(bounds);

            if (bounds.Contains(Control.MousePosition))
                e.Cancel = true;
        }

        base.OnClosing(e);
    }

    private void UpdateRegion()
    {
        if (this.cornerRadius != 0)
        {
            // The rounded path is built from the client rectangle and follows the anchor's
            // right-to-left setting.
            using (var path = DrawUtil.CreatePath(new Corners(this.cornerRadius), this.AnchorElement.RightToLeft, this.ClientRectangle))
                this.Region = new Region(path);
        }
        else
            this.Region = null;
    }

    /// <summary>
    /// Null styles are ignored; the region is rebuilt and the window repainted only when the
    /// theme's corner radius differs from the current one.
    /// </summary>
    public void ApplyStyles(RulesManagerStyles styles)
    {
        if (styles != null)
        {
            if (this.cornerRadius != styles.DropDowns.Corners)
            {
                this.cornerRadius = styles.DropDowns.Corners;
                this.UpdateRegion();
                this.Invalidate();
            }
        }
    }

    /// <summary>
    /// The ElementBehavior members forward to the drop-down's own VisibleChanged, Visible and
    /// Close.
    /// </summary>
    event EventHandler ElementBehavior.VisibleChanged
    {
        add { this.VisibleChanged += value; }
        remove { this.VisibleChanged -= value; }
    }

    bool ElementBehavior.Visible
    {
        get { return this.Visible; }
    }

    void ElementBehavior.Close()
    {
        this.Close();
    }
}
