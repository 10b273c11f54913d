/*
 * Layout overrides for the picker. The outer panel fits its scroll area to the remaining height,
 * and the scroll panel sets its scroll steps and content width.
 */
using System.Drawing;
using C1.Framework;

internal class PickerColumnPanel : ColumnPanel {
    internal ScrollBarPanel ScrollBar;
    internal ColumnPickerSearchPanel Search;
    internal Size ViewSize;
    internal int BorderWidth;

    public override void Layout(Graphics g) {
        if (base.IsDirty) {
            if (Search != null) {
                Search.Layout(g);
            }
            // Height left after both borders and the search box, for example 350 - 2*1 - 30 = 318.
            // Search is laid out first so that its Height is current.
            ScrollBar.Height = ViewSize.Height - (BorderWidth * 2) - (Search?.Height ?? 0);
        }
        base.Layout(g);
    }
}

internal class PickerScrollPanel : ScrollBarPanel {
    public override void Layout(Graphics g) {
        if (base.IsDirty) {
            if (ContentElement != null) {
                if (ContentElement.Height > 0) {
                    // Integer steps of one twentieth and one tenth of Maximum: 400 gives 20 and
                    // 40, and any Maximum below 20 gives a small step of 0.
                    ScrollBarVertical.SmallChange = ScrollBarVertical.Maximum / 20;
                    ScrollBarVertical.LargeChange = ScrollBarVertical.Maximum / 10;
                }
                // The content width leaves room for the panel's second child and for the content's
                // padding.
                ContentElement.Width = this.Width - this.Children[1].Width - ContentElement.RenderStyle.Padding.Width;
            }
        }
        base.Layout(g);
    }
}
