/*
 * A text row in a SelectionList that carries one value of T and shows the given text or the
 * value's ToString(). Render asks its parent list whether it is the selected item, copies the
 * selected or default theme colours into its style, and draws itself. For the selected item it
 * also paints a side accent bar. The colours are captured in ApplyStyles, so that must run before
 * the first Render.
 */
using C1.Framework;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;
using System;
using System.Drawing;
using System.Windows.Forms;

// Option
internal class ListItem<T> : StyledTextElement, IValueEditor<T>, IStyledControl
{
    private SelectedStateElementStyle SelectedStyle;
    private StateElementStyle DefaultStyle;

    public event EventHandler ValueChanged;

    /// <summary>
    /// With both text and value null, value.ToString() throws. The three state styles start as
    /// copies of the normal style.
    /// </summary>
    public ListItem(T value, string text = null)
        : base(text ?? value.ToString())
    {
        this.Value = value;

        this.HitTestable = true;
        this.Style.Hot = this.Style.Clone();
        this.Style.Pressed = this.Style.Clone();
        this.Style.HotPressed = this.Style.Clone();
    }

    public T Value { get; set; }

    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return styles?.DropDowns.List.Items;
    }

    public override void OnMouseEnter(EventArgs e)
    {
        ElementExtensions.ApplyHotState(this);
    }

    public override void OnMouseLeave(EventArgs e)
    {
        ElementExtensions.ClearHotState(this);
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
        ElementExtensions.PressElement(this, e);
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
    }

    public override void OnClick(EventArgs e)
    {
        ValueChanged?.Invoke(this, EventArgs.Empty);
    }

    public override void Render(Graphics g, Rectangle bounds)
    {
        // The parent must be a SelectionList<T> of the same T; the item counts as selected when it
        // is that list's current ValueEditor.
        var view = this.Parent as SelectionList<T>;
        var active = view.ValueEditor == this;
        if (active)
        {
            // Highlight the selected item.
            this.Style.ForeColor = this.SelectedStyle.ForeColor;
            this.Style.BackColor = this.SelectedStyle.BackColor;
            this.Style.BorderColor = this.SelectedStyle.BorderColor;
        }
        else
        {
            this.Style.ForeColor = this.DefaultStyle.ForeColor;
            this.Style.BackColor = this.DefaultStyle.BackColor;
            this.Style.BorderColor = this.DefaultStyle.BorderColor;
        }

        base.Render(g, bounds);

        // The accent bar is skipped in high contrast mode, when its DPI-scaled width is 0 or less,
        // or when its colour is transparent.
        if (active && this.SelectedStyle != null)
        {
            if (SystemInformation.HighContrast)
            {
                // Skip the side accent in high contrast mode.
                return;
            }

            var accent = this.SelectedStyle;
            var accentMargin = this.ScaleToDeviceDPI(accent.Width);
            if (accentMargin <= 0)
                return;

            if (accent.SideAccentColor == Color.Transparent ||
                accent.SideAccentColor.A == 0)
                return;

            var indentX = this.ScaleToDeviceDPI(accent.IndentX);
            var indentY = this.ScaleToDeviceDPI(accent.IndentY);

            // The bar sits indentX from the left and indentY from the top and bottom. With bounds
            // (0, 0, 200, 30), indentX 2, indentY 4 and width 3, it is (2, 4, 3, 22), and it is
            // drawn only if it lies wholly inside the bounds.
            var accentBounds = new Rectangle(bounds.Left + indentX, bounds.Top + indentY, accentMargin, bounds.Height - 2 * indentY);
            var accentRegion = DrawUtil.CreatePath(
                (Corners)accent.Corners,
                true,
                accentBounds);
            if (!bounds.Contains(accentBounds))
                return;

            using (var accentColorBrush = new SolidBrush(accent.SideAccentColor))
                g.FillPath(accentColorBrush, accentRegion);
        }
    }

    /// <summary>
    /// Captures the theme's selected and default item styles for Render to copy from.
    /// </summary>
    public override void ApplyStyles(RulesManagerStyles styles)
    {
        base.ApplyStyles(styles);

        this.SelectedStyle = styles.DropDowns.List.Items.Selected;
        this.DefaultStyle = styles.DropDowns.List.Items.Default;
    }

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
