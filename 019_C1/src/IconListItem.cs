/*
 * Shows a list of images as one clickable row of icons, acting as a list item whose value is that
 * image list. Given null, it shows a placeholder icon followed by a localized text instead. Mouse
 * handlers drive the hot and pressed looks. A click raises ValueChanged, which SelectionList
 * treats as the item being picked.
 */
using C1.Framework;
using C1.Win.RulesManager.Localization;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

// List Images
internal class IconListItem : StyledRowPanel, IValueEditor<IList<C1Icon>>, IStyledControl
{
    /// <summary>
    /// Set only when the item was built with null images, so that ApplyStyles can recolour it.
    /// </summary>
    private Element emptyIcon;

    public event EventHandler ValueChanged;

    public IconListItem(IList<Image> images)
    {
        if (images != null)
        {
            // Value stays null when images is null; an empty list gives an empty Value and no
            // child icons.
            this.Value = new List<C1Icon>();
            foreach (var image in images)
            {
                // Each image becomes a bitmap icon that fits its cell and is shown monochrome
                // automatically.
                var icon = IconExtensions.ToBitmapIcon(image, ShowAsMonochrome.Auto, Stretch.Fit);
                this.Value.Add(icon);
            }
        }

        this.HitTestable = true;
        this.EqualizeHeights = true;

        this.Style = new Style();

        this.Style.Hot = new Style();
        this.Style.Pressed = new Style();
        this.Style.HotPressed = new Style();


        if (images == null)
        {
            var icon = IconElement.CreateElement(IconExtensions.ToBitmapIcon(IconCatalog.Instance.DefaultIcon, ShowAsMonochrome.Always, Stretch.Always));
            icon.Style = new Style();
            this.Children.Add(icon);
            this.emptyIcon = icon;

            var text = new TextElement(Strings.No)
            {
                Style = new Style()
                {
                    VerticalAlignment = Alignment.Center,
                    HorizontalAlignment = Alignment.Center,
                }
            };
            this.Children.Add(text);
        }
        else
        {
            foreach (var image in this.Value)
                this.Children.Add(IconElement.CreateElement(image));
        }
    }

    public IList<C1Icon> Value { get; set; }

    /// <summary>
    /// Removes child spacing in every state so the icons sit next to each other. The placeholder,
    /// when present, takes the default image-button fore colour.
    /// </summary>
    public override void ApplyStyles(RulesManagerStyles styles)
    {
        base.ApplyStyles(styles);

        this.Style.ChildSpacing = new Size(0, 0);
        this.Style.Hot.ChildSpacing = new Size(0, 0);
        this.Style.Pressed.ChildSpacing = new Size(0, 0);
        this.Style.HotPressed.ChildSpacing = new Size(0, 0);

        if (this.emptyIcon != null)
        {
            this.emptyIcon.Style.ForeColor = styles.Buttons.ImageButton.Default.ForeColor;
        }
    }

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

    /// <summary>
    /// Mouse-up does nothing; the item reacts through OnClick instead.
    /// </summary>
    public override void OnMouseUp(MouseEventArgs e)
    {
    }

    public override void OnClick(EventArgs e)
    {
        ValueChanged?.Invoke(this, EventArgs.Empty);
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
