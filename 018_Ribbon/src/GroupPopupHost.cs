/*
 * Shows a collapsed ribbon group in a popup below its group button, or below the group's button in
 * the quick access toolbar. CalculatePopupBounds lays out the group's elements at collapsed sizing
 * and, unless the ribbon restricts group sizing, tries medium, small and collapsed-gallery sizings
 * in turn until the popup fits the screen width. It then places the popup inside the working area.
 * PositionPopup aligns tooltips shown over the popup with the element under the pointer.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Ribbon;
using PopupEventArgs = C1.Win.SuperTooltip.PopupEventArgs;

#nullable disable

internal class GroupPopupHost : DropDownBase
{
    public GroupPopupHost(XRibbonDropDownBase owner) : base(owner)
    {
        ShowDropShadow = true;
        HandleKeyboard = true;
    }

    //----------------------------------------------------------------------
    protected override bool CalculatePopupBounds(ref int left, ref int top, ref int width, ref int height, Rectangle exclude)
    {
        XRibbonGroup group = null;
        XRibbonDropDownBase owner = Owner;
        var pane = (GroupPopupPane)owner.PaneElement;
        if (owner is XRibbonGroupButton)
            group = ((XRibbonGroupButton)owner).Group;
        else if (owner is XRibbonQatGroupButton)
            group = ((XRibbonQatGroupButton)owner).Group;

        IRibbonControl ribbon = group.RibbonItem.RibbonControl;
        ElementList elements = group.RibbonItem.GetElements(ItemListType.Items);
        Rectangle screenRect = Screen.FromRectangle(exclude).WorkingArea;
        top = exclude.Bottom;

        XStyleSet styleSet = ribbon.XStyleSet;
        // The pane height is the ribbon content area height minus the vertical margins of the tab
        // pages area, so the popup matches a group on the ribbon.
        int contentHeight = LogicalToDeviceUnits(owner.StyleSet.ConstSet[StyleConst.ContentAreaHeight]);
        Thickness margins = styleSet[XRibbonStyles.TabPagesArea].Margins;
        pane.Height = contentHeight - margins.Height;
        // A pane that has never been laid out has width 0. On that first layout medium sizing is
        // tried even if collapsed sizing already fits.
        bool firstLayout = pane.Width == 0;

        LayoutWithSizing(pane, group, elements, styleSet, GroupSizing.Collapsed);
        width = pane.Width;
        height = pane.Height;

        if ((width > screenRect.Width | firstLayout) && !((C1Ribbon)ribbon).RestrictedGroupSizing)
        {
            LayoutWithSizing(pane, group, elements, styleSet, GroupSizing.Medium);
            width = pane.Width;
            height = pane.Height;

            if (width > screenRect.Width)
            {
                LayoutWithSizing(pane, group, elements, styleSet, GroupSizing.Small);
                width = pane.Width;
                height = pane.Height;

                if (width > screenRect.Width)
                {
                    LayoutWithSizing(pane, group, elements, styleSet, GroupSizing.CollapsedGalleries);
                    width = pane.Width;
                    height = pane.Height;
                }
            }
        }

        // The group-button popup is raised by 2 logical units so it overlaps the button's bottom
        // edge.
        if (owner is XRibbonGroupButton)
            top -= LogicalToDeviceUnits(2);

        // The popup is left-aligned with the owner, or right-aligned in right-to-left mode. It is
        // clamped to the right screen edge, flipped above the owner if it would cross the bottom,
        // and clamped to the left edge last.
        left = owner.IsRightToLeft ? exclude.Right - width : exclude.X;
        if (left + width > screenRect.Right)
            left = screenRect.Right - width;
        if (top + height > screenRect.Bottom)
            top = exclude.Top - height;
        if (left < screenRect.Left)
            left = screenRect.Left;

        return true;
    }

    private void LayoutWithSizing(GroupPopupPane pane, XRibbonGroup group, ElementList elements, XStyleSet styleSet, GroupSizing sizing)
    {
        // Marks the pane dirty, applies the sizing to every element and to the group, then
        // measures with width -1 so the pane takes its natural width.
        pane.SetDirty(true, false);
        foreach (XRibbonElement element in elements)
            element.ApplyGroupSizing(sizing, styleSet);
        group.UpdateSizing(sizing);
        pane.Width = -1;
        using (Graphics g = HostControl.CreateGraphics())
        {
            pane.Layout(g);
        }
    }

    //----------------------------------------------------------------------
    internal override AccessibleRole AccessibilityKind => AccessibleRole.Pane;

    protected override void PositionPopup(PopupEventArgs e)
    {
        // Balloon tooltips keep their default position.
        if (HostControl.EffectiveTooltip.IsBalloon)
            return;

        Point location = HostControl.PointToClient(e.Location);
        Element element = HostControl.HitTest(location);
        // Walks up from the hit element to the nearest ribbon element, and leaves the position
        // unchanged if there is none.
        while (element != null && !(element is IRibbonElement))
            element = element.Parent;
        if (element == null)
            return;

        // The tooltip's left edge is aligned with the group label, with the item's element, or
        // with 2 pixels left of the launcher button. Otherwise the default position is kept.
        if (element is XRibbonGroup)
        {
            location.X = HostControl.GetBounds(((XRibbonGroup)element).LabelElement).X;
        }
        else
        {
            IRibbonItem item = ((IRibbonElement)element).RibbonItem;
            var ribbonItem = item as RibbonItem;
            if (ribbonItem != null)
            {
                location.X = HostControl.GetBounds(ribbonItem.XRibbonElement).X;
            }
            else
            {
                var ribbonGroup = item as RibbonGroup;
                if (ribbonGroup != null && ribbonGroup.HasLauncherButton)
                    location.X = HostControl.GetBounds(ribbonGroup.XRibbonGroup.LauncherButtonElement).X - 2;
                else
                    return;
            }
        }

        // The tooltip is placed one pixel below the host control's Bottom before the point is
        // converted to screen coordinates.
        location.Y = HostControl.Bottom;
        location.Y += 1;
        e.Location = HostControl.PointToScreen(location);
    }
}
