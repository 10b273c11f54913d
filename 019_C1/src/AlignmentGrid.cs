/*
 * Presents a three-by-three grid of locked icon buttons as an editor for a ContentAlignment, with
 * one button per alignment. The constructor places the buttons in rows from top to bottom and
 * columns from left to right, and routes every click to one handler. That handler stores the
 * clicked button in the shared selected field and raises ValueChanged. The Value getter maps that
 * field back to an alignment; the setter presses the matching button and raises ValueChanged only
 * when the selection moves. ApplyStyles gives each styled cell a DPI-scaled border and wider
 * margins, and Dispose unhooks the nine click handlers.
 */
using C1.Framework;
using C1.Win.RulesManager.Styles;
using System;
using System.Drawing;

// Align
internal class AlignmentGrid : GridPanel, IValueEditor<ContentAlignment>, IStyledControl, IDisposable
{
    /// <summary>
    /// The chosen button is one of the nine fields below, or null when no alignment is selected;
    /// Value reads and writes the selection only through this field.
    /// </summary>
    private IconButtonElement selected;
    private IconButtonElement topLeft;
    private IconButtonElement topCenter;
    private IconButtonElement topRight;
    private IconButtonElement middleLeft;
    private IconButtonElement middleCenter;
    private IconButtonElement middleRight;
    private IconButtonElement bottomLeft;
    private IconButtonElement bottomCenter;
    private IconButtonElement bottomRight;

    public AlignmentGrid()
    {
        // ApplyStyles writes the theme colours and border into this style, so it has to exist
        // before styling.
        this.Style = new Style();

        // Each button wraps a catalog icon converted to a 24-unit square path icon, and is created
        // in Locked mode.
        this.topLeft = new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.PriorityCaption, 24), EditorMode.Locked);
        this.topCenter = new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.HistogramCaption, 24), EditorMode.Locked);
        this.topRight = new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.ValueCaption, 24), EditorMode.Locked);
        this.middleLeft = new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.BackColorCaption, 24), EditorMode.Locked);
        this.middleCenter = new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.OrCaption, 24), EditorMode.Locked);
        this.middleRight = new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.BorderColorCaption, 24), EditorMode.Locked);
        this.bottomLeft = new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.OperatorCaption, 24), EditorMode.Locked);
        this.bottomCenter = new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.IconsCaption, 24), EditorMode.Locked);
        this.bottomRight = new IconButtonElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.AndCaption, 24), EditorMode.Locked);

        // All nine buttons share one handler, which tells them apart by the sender.
        this.topLeft.Click += OnElementClick;
        this.topCenter.Click += OnElementClick;
        this.topRight.Click += OnElementClick;
        this.middleLeft.Click += OnElementClick;
        this.middleCenter.Click += OnElementClick;
        this.middleRight.Click += OnElementClick;
        this.bottomLeft.Click += OnElementClick;
        this.bottomCenter.Click += OnElementClick;
        this.bottomRight.Click += OnElementClick;

        // Indexing is [row, column] with row 0 at the top, matching the order that the Value
        // getter and setter use.
        this[0, 0].Element = this.topLeft;
        this[0, 1].Element = this.topCenter;
        this[0, 2].Element = this.topRight;

        this[1, 0].Element = this.middleLeft;
        this[1, 1].Element = this.middleCenter;
        this[1, 2].Element = this.middleRight;

        this[2, 0].Element = this.bottomLeft;
        this[2, 1].Element = this.bottomCenter;
        this[2, 2].Element = this.bottomRight;
    }

    /// <summary>
    /// When the clicked button differs from the stored one, the old button is released and the
    /// sender becomes selected. ValueChanged fires even when the same button is clicked again,
    /// whereas the Value setter fires only on a change.
    /// </summary>
    private void OnElementClick(object sender, EventArgs e)
    {
        if (this.selected != sender)
        {
            // Null on the first click, when nothing has been chosen yet.
            if (this.selected != null)
                this.selected.IsPressed = false;
            this.selected = sender as IconButtonElement;
        }

        this.ValueChanged?.Invoke(this, e);
    }

    /// <summary>
    /// The element first takes the theme styles. Then each of its states (normal, hot, pressed,
    /// hot-pressed) gets the same DPI-scaled border, margins widened by twice that border, and a
    /// border colour equal to that state's fore colour. At 100% scaling the border is 1 and spacing
    /// is 2, so the margin width and height each grow by 2.
    /// </summary>
    private void ApplyStyleToElement(IStyledControl element, RulesManagerStyles styles)
    {
        element.ApplyStyles(styles);

        int border = DrawingHelpers.DpiScaling.ScaleInt(1);
        int spacing = border * 2;
        // The margins are computed once from the normal state and reused for the other three, so
        // every state shares the same margins.
        Thickness margins = new Thickness(element.Style.Margins.Width + spacing, element.Style.Margins.Height + spacing);

        element.Style.Border = (Thickness)border;
        element.Style.Margins = margins;
        element.Style.BorderColor = element.Style.ForeColor;

        element.Style.Hot.Border = (Thickness)border;
        element.Style.Hot.Margins = margins;
        element.Style.Hot.BorderColor = element.Style.Hot.ForeColor;

        element.Style.Pressed.Border = (Thickness)border;
        element.Style.Pressed.Margins = margins;
        element.Style.Pressed.BorderColor = element.Style.Pressed.ForeColor;

        element.Style.HotPressed.Border = (Thickness)border;
        element.Style.HotPressed.Margins = margins;
        element.Style.HotPressed.BorderColor = element.Style.HotPressed.ForeColor;
    }

    public event EventHandler ValueChanged;

    /// <summary>
    /// Maps selected to and from ContentAlignment by comparing references against the nine buttons.
    /// </summary>
    public ContentAlignment Value
    {
        get
        {
            if (this.selected == this.topLeft)
                return ContentAlignment.TopLeft;
            if (this.selected == this.topCenter)
                return ContentAlignment.TopCenter;
            if (this.selected == this.topRight)
                return ContentAlignment.TopRight;

            if (this.selected == this.middleLeft)
                return ContentAlignment.MiddleLeft;
            if (this.selected == this.middleCenter)
                return ContentAlignment.MiddleCenter;
            if (this.selected == this.middleRight)
                return ContentAlignment.MiddleRight;

            if (this.selected == this.bottomLeft)
                return ContentAlignment.BottomLeft;
            if (this.selected == this.bottomCenter)
                return ContentAlignment.BottomCenter;
            if (this.selected == this.bottomRight)
                return ContentAlignment.BottomRight;

            // Reached when nothing is selected; default(ContentAlignment) is 0, which is none of
            // the nine named members.
            return default(ContentAlignment);
        }
        set
        {
            // The old button is released before the switch, so setting the same alignment again
            // releases and re-presses that button without raising ValueChanged.
            if (this.selected != null)
                this.selected.IsPressed = false;

            var previous = this.selected;

            switch (value)
            {
                case ContentAlignment.TopLeft:
                    this.topLeft.IsPressed = true;
                    this.selected = this.topLeft;
                    break;
                case ContentAlignment.TopCenter:
                    this.topCenter.IsPressed = true;
                    this.selected = this.topCenter;
                    break;
                case ContentAlignment.TopRight:
                    this.topRight.IsPressed = true;
                    this.selected = this.topRight;
                    break;

                case ContentAlignment.MiddleLeft:
                    this.middleLeft.IsPressed = true;
                    this.selected = this.middleLeft;
                    break;
                case ContentAlignment.MiddleCenter:
                    this.middleCenter.IsPressed = true;
                    this.selected = this.middleCenter;
                    break;
                case ContentAlignment.MiddleRight:
                    this.middleRight.IsPressed = true;
                    this.selected = this.middleRight;
                    break;

                case ContentAlignment.BottomLeft:
                    this.bottomLeft.IsPressed = true;
                    this.selected = this.bottomLeft;
                    break;
                case ContentAlignment.BottomCenter:
                    this.bottomCenter.IsPressed = true;
                    this.selected = this.bottomCenter;
                    break;
                case ContentAlignment.BottomRight:
                    this.bottomRight.IsPressed = true;
                    this.selected = this.bottomRight;
                    break;

                // Any value outside the nine members clears the selection and leaves no button
                // pressed; ValueChanged then fires only if something was selected before.
                default:
                    this.selected = null;
                    break;
            }

            if (previous != this.selected)
            {
                // Raise the ValueChanged event.
                this.ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Null styles return without any change. Otherwise each row child that implements
    /// IStyledControl is styled through ApplyStyleToElement, and other children are skipped. The
    /// panel then takes the drop-down form colours and a border of 1.
    /// </summary>
    public void ApplyStyles(RulesManagerStyles styles)
    {
        if (styles == null)
            return;

        foreach (GridRow row in this.Children)
        {
            foreach (var column in row.Children)
            {
                var child = column as IStyledControl;
                if (child != null)
                    this.ApplyStyleToElement(child, styles);
            }
        }

        // Apply background, foreground and border to the panel of controls.
        styles?.DropDowns.Form.ApplyToStyle(this.Style);
        this.Style.Border = (Thickness)1;

        base.SetDirty(true);
    }

    /// <summary>
    /// Resets right-to-left after the base handler runs, so TopLeft stays in the left column
    /// whatever the host's direction.
    /// </summary>
    protected override void OnRightToLeftChanged()
    {
        base.OnRightToLeftChanged();

        // The glyphs cannot be rotated.
        this.RightToLeft = false;
    }

    #region IDisposable Members

    /// <summary>
    /// Removes the click handler from each button that exists; nothing happens when disposing is
    /// false.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.topLeft != null)
                this.topLeft.Click -= OnElementClick;

            if (this.topCenter != null)
                this.topCenter.Click -= OnElementClick;

            if (this.topRight != null)
                this.topRight.Click -= OnElementClick;

            if (this.middleLeft != null)
                this.middleLeft.Click -= OnElementClick;

            if (this.middleCenter != null)
                this.middleCenter.Click -= OnElementClick;

            if (this.middleRight != null)
                this.middleRight.Click -= OnElementClick;

            if (this.bottomLeft != null)
                this.bottomLeft.Click -= OnElementClick;

            if (this.bottomCenter != null)
                this.bottomCenter.Click -= OnElementClick;

            if (this.bottomRight != null)
                this.bottomRight.Click -= OnElementClick;
        }
    }

    /// <summary>
    /// Runs the managed cleanup and tells the garbage collector not to finalize this object.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    /// <summary>
    /// The explicit IStyledControl members forward to the panel's inherited Style, Enabled and
    /// Visible.
    /// </summary>
    Style IStyledControl.Style
    {
        get { return base.Style; }
    }

    bool IStyledControl.Enabled
    {
        get { return base.Enabled; }
        set { base.Enabled = value; }
    }

    bool IStyledControl.Visible
    {
        get { return base.Visible; }
        set { base.Visible = value; }
    }
}
