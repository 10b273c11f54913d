/*
 * Places the drop-down above its anchor with right edges aligned: the base below-anchor point
 * moves up by anchor plus content height, and left by the width difference.
 */
using C1.Framework;
using System.Drawing;

// Drop-down Windows
internal class FlippedPopup : ElementDropDown
{
    public FlippedPopup(Element owner, Element view)
    : base(owner, view)
    {
    }

    protected override Point PopupLocation
    {
        get
        {
            Point location = base.PopupLocation;
            location.Y -= this.AnchorElement.Height + this.ContentElement.Height;
            location.X += this.AnchorElement.Width - this.ContentElement.Width;

            return location;
        }
    }
}
