using C1.Framework;
using C1.Win.RulesManager;
using System.Drawing;
using System.Windows.Forms;

// Drop-down Windows
internal class PickerPopup<T> : ElementDropDown
{
    /// <summary>
    /// Picker placement lays the list over the anchor so the selected item sits on the anchor; the
    /// other placement opens below and flips above near the screen bottom.
    /// </summary>
    private PopupPlacement placement;

    public PickerPopup(Element owner, IEditorContainer<T> view)
        : base(owner, (Element)view)
    {
    }

    public PopupPlacement Placement
    {
        get { return this.placement; }
        set
        {
            if (this.placement != value)
            {
                this.placement = value;
                // Switching to Picker lets the content size itself from its values instead of
                // using the fixed anchor width.
                if (this.placement == PopupPlacement.Picker)
                {
                    if (!this.ContentElement.AutoWidth)
                    {
                        // Auto-size the drop-down based on the length of the value.
                        this.ContentElement.Width = -1;
                    }
                }
            }
        }
    }

    protected override Point PopupLocation
    {
        get
        {
            Point location = base.PopupLocation;

            if (this.placement == PopupPlacement.Picker)
            {
                // Shifts up by the selected item's offset within the list, so that item lines up
                // with the anchor. The selected index must be valid here, because
                // -1 would index out of range.
                location.Y = location.Y - this.ContentElement.Children[((IEditorContainer<T>)this.ContentElement).SelectedIndex].Location.Y;
                location.Y -= this.AnchorElement.Height;
            }
            else if (location.Y + this.Height >= Screen.PrimaryScreen.WorkingArea.Height)
                location.Y -= this.Height + this.AnchorElement.Height;

            return location;
        }
    }

    protected override void LayoutContent()
    {
        // This runs before base layout, so the width is fixed before Layout measures the content.
        if (this.placement != PopupPlacement.Picker)
        {
            // Match the drop-down width to the control width.
            this.ContentElement.Width = this.AnchorElement.Width;
        }

        base.LayoutContent();
    }
}
