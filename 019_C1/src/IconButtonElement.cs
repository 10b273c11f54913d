/*
 * A themed button holding one icon element whose size is the icon's own size after DPI scaling.
 * SetIcon and SetBitmap swap the icon and keep it at the same position in Children. The theme
 * style is the image-button style.
 */
using System.Drawing;
using C1.Framework;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class IconButtonElement : StyledButton
{
    private C1.Framework.IconElement iconElement;

    public IconButtonElement(C1Icon icon, EditorMode e = EditorMode.ReadOnly) : base(e, null)
    {
        this.IconElement = C1.Framework.IconElement.CreateElement(icon);
        this.IconElement.Size = DrawingHelpers.DpiScaling.ScaleSize(this.IconElement.Size);
        base.Children.Add(this.IconElement);
    }

    internal C1.Framework.IconElement IconElement
    {
        get
        {
            return this.iconElement;
        }
        private set
        {
            this.iconElement = value;
        }
    }

    internal void SetBitmap(Image icon, int size)
    {
        // The image is wrapped as a square bitmap icon of the given size, with an empty name and a
        // transparent color.
        C1BitmapIcon icon2 = new C1BitmapIcon(string.Empty, new Size(size, size), Color.Transparent, icon);
        this.SetIcon(icon2);
    }

    internal void SetIcon(C1Icon icon)
    {
        // The index is read before removal so the new icon is inserted in the old one's slot.
        int index = base.Children.IndexOf(this.IconElement);
        base.Children.Remove(this.IconElement);
        this.IconElement = C1.Framework.IconElement.CreateElement(icon);
        // Each replacement icon is DPI-scaled from its own size, like the one made in the
        // constructor.
        this.IconElement.Size = DrawingHelpers.DpiScaling.ScaleSize(this.IconElement.Size);
        base.Children.Insert(index, this.IconElement);
    }

    public override bool IsEnabled
    {
        get
        {
            return base.Enabled;
        }
    }

    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        if (styles == null)
        {
            return null;
        }

        return styles.Buttons.ImageButton;
    }
}
