/*
 * Clear button of a group item: pressing it notifies the parent GroupItem, and UpdateStyle clones
 * the theme's ClearButton style, tints a back image for the normal, hot and disabled states with
 * each state's fore color through a per-button ImageCache, and sizes the button to the image plus
 * margins and padding.
 */
using C1.Framework;
using C1.Win.FlexGrid;
using System.Drawing;
using System.Windows.Forms;

internal class ClearButtonElement : ButtonElement
{
    ImageCache imageStore;
    private GroupPanelTheme owner;

    #region Ctor

    public ClearButtonElement(GroupPanelTheme owner)
    {
        imageStore = new ImageCache();
        this.owner = owner;

        this.UpdateStyle();
    }

    #endregion

    public override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);

        var element = this.GroupItem;
        element?.NotifyParent();
    }

    #region Private methods

    public void UpdateStyle()
    {
        Style = this.GroupPanelStyles.CloneStyle(this.GroupPanelStyles.ClearButton.FrameworkStyle);

        // With no theme image, the embedded icon "<IconsStyle name>.ClearButton.png" is tinted;
        // when the parent is not a GroupItem, the default IconsStyle is used.
        if (Style.BackImage == null)
        {
            string st = string.Format("{0}.ClearButton", System.Enum.GetName(typeof(IconsStyle), this.GroupItem != null ? this.GroupItem.GroupIconsStyle : default(IconsStyle)));
            Style.BackImage = imageStore.GetTintedImageByName(st, Style.ForeColor);
            Style.Hot.BackImage = imageStore.GetTintedImageByName(st, Style.Hot.ForeColor);
            Style.Disabled.BackImage = imageStore.GetTintedImageByName(st, Style.Disabled.ForeColor);
        }
        else
        {
            Style.BackImage = imageStore.GetTintedImage(this.GroupPanelStyles.ClearButton.Image, Style.ForeColor);
            Style.Hot.BackImage = imageStore.GetTintedImage(this.GroupPanelStyles.ClearButton.Image, Style.Hot.ForeColor);
            Style.Disabled.BackImage = imageStore.GetTintedImage(this.GroupPanelStyles.ClearButton.Image, Style.Disabled.ForeColor);
        }

        // For example, a 16-pixel-wide image with margins width 4 and padding width 2 gives a
        // width of 22.
        Width = Style.BackImage.Width + Style.Margins.Width + Style.Padding.Width;
        Height = Style.BackImage.Height + Style.Margins.Height + Style.Padding.Height;
    }
    #endregion

    private GroupItem GroupItem { get { return this.Parent as GroupItem; } }

    /// <summary>
    /// Null when the owner's active theme is not a GroupPanelStyles.
    /// </summary>
    private GroupPanelStyles GroupPanelStyles { get
            {
                return this.owner.ActiveTheme as GroupPanelStyles;
            }
    }
}
