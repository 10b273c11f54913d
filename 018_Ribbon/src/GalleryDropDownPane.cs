using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Accessibility;
using C1.Win.Ribbon;
using UIAAutomation = System.Windows.Automation;

/// <summary>
/// Represents the pane UI element that hosts items in the drop-down of XRibbonGallery.
/// </summary>
class GalleryDropDownPane : XRibbonDropDownPane, ISupportUiaContainer
{
    #region Layout

    private ValueElement scrollUpArrow, scrollDownArrow;
    private readonly ResizeGrip resizeGrip;
    private readonly ScrollBarPanel scrollPanel;
    private readonly RowPanel extraSeparator, itemSeparator, gripPanel;
    private readonly ColumnPanel extraItemsPanel;
    private readonly XRibbonGallery gallery;
    private readonly RowPanel filterPanel;
    private bool gripOnTop;
    private bool focusPending;

    #endregion

    private readonly FilterComboBox filterBox;
    private int minHeight;
    private int minWidth;
    private long changeStamp;
    private bool scrollToSelection;

    /// <summary>
    /// The children are added top to bottom: filter, separator, scrolling items, separator, extra
    /// items, then the grip. GripOnTop relies on this order.
    /// </summary>
    internal GalleryDropDownPane(XRibbonGallery owner)
        : base(owner)
    {
        gallery = owner;
        filterPanel = new RowPanel();
        filterBox = new FilterComboBox(owner.RibbonItem);
        FilterPanel.Children.Add(FilterBox);
        scrollPanel = new ScrollBarPanel();
        scrollUpArrow = new ValueElement();
        scrollDownArrow = new ValueElement();
        extraSeparator = new RowPanel();
        itemSeparator = new RowPanel();
        extraItemsPanel = new ColumnPanel();
        gripPanel = new RowPanel();
        resizeGrip = new ResizeGrip(this);
        GripPanel.Children.Add(resizeGrip);

        Children.Add(FilterPanel);
        Children.Add(ItemSeparator);
        Children.Add(this.ScrollPanel);
        Children.Add(ExtraSeparator);
        Children.Add(ExtraItemsPanel);
        Children.Add(GripPanel);

        var sv = this.ScrollPanel.ScrollBarVertical;
        sv.LineUpButton.Children.Add(scrollUpArrow);
        sv.LineDownButton.Children.Add(scrollDownArrow);
    }

    /// <summary>
    /// Gets the filter box in the drop-down window.
    /// </summary>
    internal FilterComboBox FilterBox { get { return filterBox; } }

    internal int MinHeight
    {
        get { return minHeight; }
        set { minHeight = value; }
    }

    internal int MinWidth
    {
        get { return minWidth; }
        set { minWidth = value; }
    }

    internal ElementList Items { get { return this.Gallery.ItemElements; } }

    internal ElementList ExtraItemList { get { return ExtraItemsPanel.Children; } }

    internal ScrollBarPanel ScrollPanel { get { return scrollPanel; } }

    internal ScrollablePanel ScrollHost { get { return this.ScrollPanel.ScrollablePanel; } }

    internal RowPanel ExtraSeparator { get { return extraSeparator; } }

    internal RowPanel ItemSeparator { get { return itemSeparator; } }

    internal ColumnPanel ExtraItemsPanel { get { return extraItemsPanel; } }

    internal RowPanel GripPanel { get { return gripPanel; } }

    internal XRibbonGallery Gallery { get { return gallery; } }

    internal RowPanel FilterPanel { get { return filterPanel; } }

    internal long ChangeStamp
    {
        get { return changeStamp; }
        set { changeStamp = value; }
    }

    /// <summary>
    /// Changing which edge the grip sits on rebuilds the child list so the grip becomes the first
    /// or last child. Every other panel keeps its relative order, and the new order must match what
    /// the layout expects. After the rebuild, base.ReapplyStyles() runs only when the value actually changed.
    /// </summary>
    internal bool GripOnTop
    {
        get
        {
            return gripOnTop;
        }
        set
        {
            if (gripOnTop != value)
            {
                // The list is cleared before re-adding so that no panel appears twice in Children.
                Children.Clear();

                gripOnTop = value;
                if (value)
                {
                    Children.Add(GripPanel);
                    Children.Add(FilterPanel);
                    Children.Add(ItemSeparator);
                    Children.Add(this.ScrollPanel);
                    Children.Add(ExtraSeparator);
                    Children.Add(ExtraItemsPanel);
                }
                else
                {
                    Children.Add(FilterPanel);
                    Children.Add(ItemSeparator);
                    Children.Add(this.ScrollPanel);
                    Children.Add(ExtraSeparator);
                    Children.Add(ExtraItemsPanel);
                    Children.Add(GripPanel);
                }

                base.ReapplyStyles();
            }
        }
    }

    internal bool ScrollToSelection
    {
        get { return scrollToSelection; }
        set { scrollToSelection = value; }
    }

    internal void RefreshFilter()
    {
        FilterBox.ApplyFilter();
    }

    /// <summary>
    /// Returns the gallery items followed by the extra items, in one new list.
    /// </summary>
    internal override ArrayList GetAllItems()
    {
        var itemsList = new ArrayList();
        itemsList.AddRange(Gallery.ItemElements);
        RibbonUtil.ConcatChildren(itemsList, GetItemList(ItemListType.ExtraItems));

        return itemsList;
    }

    /// <summary>
    /// Any other list type returns null.
    /// </summary>
    internal override ElementList GetItemList(ItemListType listType)
    {
        switch (listType)
        {
            case ItemListType.Items:
                return Items;
            case ItemListType.ExtraItems:
                return ExtraItemList;
        }
        return null;
    }

    protected override bool UpdateStyle(DynamicStyle dynamicStyle, Element element)
    {
        RibbonStyle style = ((XStyleSet)dynamicStyle.Owner).LegacyStyle;

        string key = dynamicStyle.Name;


        switch (key)
        {
            case "ScrollArrow":
                if (element.IsEnabled)
                {
                    //set arrow image
                    dynamicStyle.BackImage = style.GlyphSet.GetColored(element == scrollUpArrow ? StyleGlyph.ScrollArrowUp : StyleGlyph.ScrollArrowDown, style.ColorSet[element.Parent.IsPressed ? StyleColor.ScrollBarArrowPressed : element.Parent.IsHot ? StyleColor.ScrollBarArrowHot : StyleColor.ScrollBarArrow], dynamicStyle.RightToLeft);
                }
                break;
            case "ScrollBarButtonUp":
            case "ScrollBarButtonDown":
                if (element.IsEnabled)
                {
                    dynamicStyle.Border = (Thickness)((ISupportDpi)RibbonControl).LogicalToDeviceUnits(1);

                    if (element.IsPressed)
                    {
                        dynamicStyle.BorderBrush = style.ColorSet.GetBrush(StyleColor.ScrollBarButtonPressedBorder);
                        dynamicStyle.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ScrollBarButtonPressed);
                    }
                    else
                    {
                        if (element.IsHot)
                        {
                            dynamicStyle.BorderBrush = style.ColorSet.GetBrush(StyleColor.ScrollBarButtonHotBorder);
                            dynamicStyle.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ScrollBarButtonHot);
                        }
                        else
                        {
                            dynamicStyle.BorderBrush = style.ColorSet.GetBrush(StyleColor.ScrollBarButtonBorder);
                            dynamicStyle.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ScrollBarButton);
                        }
                    }
                }
                break;
            case "ScrollBarThumb":
                if (element.IsEnabled)
                {
                    dynamicStyle.Border = (Thickness)((ISupportDpi)RibbonControl).LogicalToDeviceUnits(1);

                    //draw background
                    if (element.IsPressed)
                    {
                        dynamicStyle.BorderBrush = style.ColorSet.GetBrush(StyleColor.ScrollBarThumbPressedBorder);
                        dynamicStyle.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ScrollBarThumbPressed);
                    }
                    else
                    {
                        if (element.IsHot)
                        {
                            dynamicStyle.BorderBrush = style.ColorSet.GetBrush(StyleColor.ScrollBarThumbHotBorder);
                            dynamicStyle.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ScrollBarThumbHot);
                        }
                        else
                        {
                            dynamicStyle.BorderBrush = style.ColorSet.GetBrush(StyleColor.ScrollBarThumbBorder);
                            dynamicStyle.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ScrollBarThumb);
                        }
                    }
                }
                break;
            case "ScrollBarPage":
                // The track gets a brush only while the thumb is enabled, which means only while
                // there is something to scroll.
                if (ScrollPanel.ScrollBarVertical.Thumb.IsEnabled)
                {
                    //draw background
                    dynamicStyle.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ScrollBarTrack);
                }
                break;
            // The grip glyph follows gripOnTop, so ApplyStyles must run again after GripOnTop
            // changes for the glyph to update.
            case "GripHandle":
                dynamicStyle.BackImage = style.GlyphSet.GetColored(gripOnTop ? StyleGlyph.GalleryTopGripHandle : StyleGlyph.GalleryGripHandle, style.ColorSet[StyleColor.GalleryResizeGripper], dynamicStyle.RightToLeft);
                break;
            default:
                // Returning false leaves any style name not listed above to the base handling.
                return false;
        }

        return true;
    }

    internal override void ApplyStyles(XStyleSet styleSet)
    {
        RibbonStyle legacyStyle = styleSet.LegacyStyle;

        Style = styleSet[XDropDownStyles.Panel];

        ScrollPanel.Style = styleSet[XDropDownStyles.Panel];

        ScrollBarElement sv = ScrollPanel.ScrollBarVertical;
        sv.ProportionalThumb = true;
        sv.Style = styleSet[XDropDownStyles.ScrollBar];
        scrollUpArrow.Style = styleSet[XDropDownStyles.ScrollArrow];
        scrollDownArrow.Style = styleSet[XDropDownStyles.ScrollArrow];
        sv.LineUpButton.Style = styleSet[XDropDownStyles.ScrollBarButtonUp];
        sv.LineDownButton.Style = styleSet[XDropDownStyles.ScrollBarButtonDown];
        sv.PageUpButton.Style = styleSet[XDropDownStyles.ScrollBarPage];
        sv.PageDownButton.Style = styleSet[XDropDownStyles.ScrollBarPage];
        sv.Thumb.Style = styleSet[XDropDownStyles.ScrollBarThumb];
        // The thumb is drawn only with the border and brush set in UpdateStyle, so any image on it
        // is cleared.
        sv.Thumb.Image = null;

        //render plain items
        foreach (Element el in Items)
        {
            var re = el as XRibbonElement;
            if (re != null)
            {
                re.ApplyStyle(styleSet);
            }
        }

        // The filter row and its separator are shown only when FilterVisible is set on the gallery.
        if (this.Gallery.FilterVisible == false)
        {
            FilterPanel.Visible = false;
            ItemSeparator.Visible = false;
        }
        else
        {
            FilterPanel.Visible = true;
            FilterPanel.Style = styleSet[XDropDownStyles.Panel];

            FilterBox.ApplyStyle(styleSet);

            ItemSeparator.Style = styleSet[XDropDownStyles.PanelSeparator];
            ItemSeparator.Height = ((ISupportDpi)RibbonControl).LogicalToDeviceUnits(3);
            ItemSeparator.Visible = true;
        }

        // The extra-items section and its separator are hidden when there are no extra items, so
        // an empty section takes no space.
        if (ExtraItemsPanel.HasChildren == false)
        {
            ExtraItemsPanel.Visible = false;
            ExtraSeparator.Visible = false;
        }
        else
        {
            ExtraItemsPanel.Style = styleSet[XDropDownStyles.Panel];
            ExtraItemsPanel.Visible = true;

            ExtraSeparator.Style = styleSet[XDropDownStyles.PanelSeparator];
            ExtraSeparator.Height = ((ISupportDpi)RibbonControl).LogicalToDeviceUnits(3);
            ExtraSeparator.Visible = true;

            //render extra items
            foreach (Element el in ExtraItemList)
            {
                var re = el as XRibbonElement;
                if (re != null)
                {
                    re.ApplyStyle(styleSet);
                }
            }
        }

        if (this.Gallery.GripVisible == false)
        {
            GripPanel.Visible = false;
        }
        else
        {
            // The style is cloned so that setting the cursor below changes only this grip and not
            // the shared GripHandle style.
            resizeGrip.Style = styleSet[XGalleryStyles.GripHandle].Clone();
            // The diagonal cursor mirrors in right-to-left layout because the grip sits in the
            // opposite corner.
            if (gripOnTop) //pane is popping up from window bottom
            {
                GripPanel.Style = styleSet[XGalleryStyles.TopGripPanel];
                resizeGrip.Style.Cursor = RightToLeft
                                      ? Cursors.SizeNWSE
                                      : Cursors.SizeNESW;
                resizeGrip.Size = resizeGrip.Style.Inflate(legacyStyle.GlyphSet.GetSize(StyleGlyph.GalleryTopGripper));
            }
            else
            {
                GripPanel.Style = styleSet[XGalleryStyles.GripPanel];
                resizeGrip.Style.Cursor = RightToLeft
                                      ? Cursors.SizeNESW
                                      : Cursors.SizeNWSE;
                resizeGrip.Size = resizeGrip.Style.Inflate(legacyStyle.GlyphSet.GetSize(StyleGlyph.GalleryBottomGripper));
            }

            GripPanel.Height = -1; //auto height
            GripPanel.Visible = true;
        }
    }

    public override void Layout(Graphics g)
    {
        base.Layout(g);

        // Scrolling to the selection happens once per request and only after base.Layout, so the
        // scroll host already has its final sizes. The focus move is deferred to the next Render.
        if (ScrollToSelection)
        {
            focusPending = true;
            ScrollToSelection = false;
            if (this.Gallery.SelectedElement != null)
            {
                this.ScrollHost.ScrollIntoView(this.Gallery.SelectedElement);
            }
        }

        //adjust scroll buttons size using docked arrow size
        ScrollBarElement sv = ScrollPanel.ScrollBarVertical;
        scrollUpArrow.Size = sv.LineUpButton.Size;
        scrollDownArrow.Size = sv.LineDownButton.Size;
    }

    public override void Render(Graphics g, Rectangle r)
    {
        base.Render(g, r);

        // Focus is applied after rendering and only once per ScrollToSelection request. If
        // FocusItem does not take the item and the item is a Control, the control is focused
        // directly.
        if (focusPending && this.Gallery.IsDroppedDown)
        {
            focusPending = false;
            object item = this.Gallery.InitialFocusItem;
            if (item != null && !Gallery.DropDownPopup.FocusItem(item))
            {
                var ctrl = item as Control;
                if (ctrl != null)
                {
                    ctrl.Focus();
                }
            }
        }
    }

    #region ISupportUiaContainer Members

    /// <summary>
    /// Lists the gallery, filter box, resize grip and scroll bar first, then appends the automation
    /// items for the gallery's menu items.
    /// </summary>
    IEnumerable<UiaItem> ISupportUiaContainer.GetInnerItems(UiaItemContainer owner)
    {
        var result = new List<UiaItem>
            {
                new C1.Win.Accessibility.Items.UiaList(owner, Gallery.ItemsPanel, Gallery.ItemsPanel, Gallery.ItemsPanel, null, null, Gallery.ItemsPanel),
                new C1.Win.Accessibility.Items.UiaComboBox(owner, filterBox, filterBox, filterBox, null, "Filter", null, filterBox),
                new C1.Win.Accessibility.Items.UiaThumb(owner, resizeGrip, resizeGrip, "Resize"),
                new C1.Win.Accessibility.Items.UiaScrollBar(owner, ScrollPanel.ScrollBarVertical, ScrollPanel.ScrollBarVertical, "Scroll"),
            };

        RibbonAutomationContainer.CreateItemsFromCollection(owner, Gallery.RibbonItem.MenuItems, result);

        return result;
    }

    #endregion
}

/// <summary>
/// The grip element that resizes the gallery drop-down by dragging. It also exposes the resize
/// through UI Automation's Transform pattern, where resizing is allowed but moving and rotating are
/// not.
/// </summary>
internal class ResizeGrip : RowPanel, UIAAutomation.Provider.ITransformProvider
{
    private readonly GalleryDropDownPane pane;
    private Point dragStart;
    private int startTop;
    private int startLeft;
    private int startHeight;
    private int startWidth;
    private int startViewHeight;
    private int startViewWidth;
    private int startScrollHeight;
    private int startScrollWidth;
    private int startContentWidth;
    private int startContentHeight;

    private bool dragging;

    internal ResizeGrip(GalleryDropDownPane owner)
    {
        pane = owner;
        this.HitTestable = true;
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);

        if (e.Button == MouseButtons.Left)
        {
            // The drop-down window reached through DropDownControl is the one being resized; if it or the
            // hosting view is missing, no drag starts.
            DropDownBase ventana = pane.OwnerDropDown.DropDownControl;

            var oView = pane.HostControl as XView;

            if (ventana != null && oView != null)
            {
                // Clears any clipping region so the window is not clipped to its old shape while
                // its bounds change.
                ventana.Region = null;

                // The start point is taken in screen coordinates because the hosting view itself
                // moves and resizes during the drag, which makes client coordinates unstable.
                dragStart = oView.PointToScreen(e.Location);
                startTop = ventana.Top;
                startLeft = ventana.Left;
                startHeight = ventana.Height;
                startWidth = ventana.Width;
                startViewHeight = oView.Height;
                startViewWidth = oView.Width;
                startScrollHeight = pane.ScrollPanel.Height;
                startScrollWidth = pane.ScrollPanel.Width;
                startContentWidth = pane.ScrollPanel.ContentElement.Width;
                startContentHeight = pane.ScrollPanel.ContentElement.Height;

                // The IsResizing flag on the window stays set for the whole drag and is cleared in
                // OnMouseUp.
                ventana.IsResizing = true;

                //remember the mouse is pressed
                dragging = true;
            }
        }
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);

        if (e.Button == MouseButtons.Left)
        {
            DropDownBase ventana = pane.OwnerDropDown.DropDownControl;

            if (ventana != null)
            {
                ventana.IsResizing = false;
                ventana.EndResize();
            }

            //remember the mouse is not pressed anymore
            dragging = false;
        }
    }

    /// <summary>
    /// Losing mouse capture ends the drag the same way a left button release does, so IsResizing and
    /// dragging are reset. This only happens if the event reports the left button.
    /// </summary>
    public override void OnMouseLostCapture(MouseEventArgs e)
    {
        OnMouseUp(e);
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);

        //update drop-down size if resizing took place
        if (dragging)
        {
            DropDownBase ventana = pane.OwnerDropDown.DropDownControl;
            var oView = pane.HostControl as XView;

            if (ventana != null && oView != null)
            {
                Point p = oView.PointToScreen(e.Location);

                //calculate changes by dragger position
                int addedWidth = p.X - dragStart.X;
                int addedHeight = p.Y - dragStart.Y;

                this.ResizeBy(addedWidth, addedHeight);
            }
        }
    }

    /// <summary>
    /// Clamps and applies a drag delta to the drop-down window, the hosting view and the scroll
    /// panel, all measured from the sizes captured at mouse-down. Here dx is the width change and dy
    /// is the height change in screen pixels. Every size is recomputed as start + delta, so
    /// repeated moves never accumulate error.
    /// </summary>
    private void ResizeBy(int dx, int dy)
    {
        DropDownBase ventana = pane.OwnerDropDown.DropDownControl;
        var oView = pane.HostControl as XView;
        bool rightToLeft = pane.OwnerDropDown.IsRightToLeft;
        // In right-to-left layout the grip sits on the left edge, so dragging left (negative X)
        // has to widen the pane. For example, a drag of -20 becomes +20.
        if (rightToLeft)
        {
            dx = -dx;
        }

        //calculate new size
        if (startViewWidth + dx < pane.MinWidth)
        {   //check if new size meets X conditions
            dx = pane.MinWidth - startViewWidth;
        }
        // With the grip on top the pane grows upward, so moving the mouse up (negative dy) adds
        // height and moves the window's top edge up by the same amount.
        if (pane.GripOnTop)
        {   //sizing towards window top
            // Dragging down shrinks the pane here. With startViewHeight 400, MinHeight 150 and dy =
            // 300, dy is clamped to 250, leaving a view height of 150.
            if (startViewHeight - dy < pane.MinHeight)
            {   //check if new size meets Y conditions
                dy = startViewHeight - pane.MinHeight;
            }
            if (!rightToLeft)
            {
                // Only Y and Size are given, so the 0 passed for X is ignored and the left edge
                // stays where it is.
                ventana.SetBounds(0, startTop + dy, startWidth + dx, startHeight - dy, BoundsSpecified.Y | BoundsSpecified.Size);
            }
            else
            {
                // In right-to-left layout the left edge moves as well, so the right edge stays
                // anchored while the width changes.
                ventana.SetBounds(startLeft - dx, startTop + dy, startWidth + dx, startHeight - dy, BoundsSpecified.All);
            }
            oView.Size = new Size(startViewWidth + dx, startViewHeight - dy);
            pane.ScrollPanel.Height = startScrollHeight - dy;
        }
        else
        {   //sizing towards the window bottom
            // The view height is startViewHeight + dy here, so the clamp is the mirror of the
            // grip-on-top case.
            if (startViewHeight + dy < pane.MinHeight)
            {   //check if new size meets Y conditions
                dy = pane.MinHeight - startViewHeight;
            }
            if (rightToLeft)
            {
                ventana.Left = startLeft - dx;
            }
            ventana.Size = new Size(startWidth + dx, startHeight + dy);
            oView.Size = new Size(startViewWidth + dx, startViewHeight + dy);
            pane.ScrollPanel.Height = startScrollHeight + dy;
        }
        pane.ScrollPanel.Width = startScrollWidth + dx;
        pane.ScrollPanel.ContentElement.Width = startContentWidth + dx;
        // The content height follows the drag only while the drop-down is open; otherwise only its width
        // tracks the resize.
        if (pane.Gallery.IsDroppedDown)
        {
            pane.ScrollPanel.ContentElement.Height = startContentHeight + dy;
        }

        //after drop-down resized, layout needs update
        pane.Width = -1;
    }

    #region ITransformProvider Members

    bool UIAAutomation.Provider.ITransformProvider.CanMove
    {
        get { return false; }
    }

    bool UIAAutomation.Provider.ITransformProvider.CanResize
    {
        get { return true; }
    }

    bool UIAAutomation.Provider.ITransformProvider.CanRotate
    {
        get { return false; }
    }

    void UIAAutomation.Provider.ITransformProvider.Move(double x, double y)
    {
    }

    /// <summary>
    /// The request is applied as a drag of the grip from the current size, so an automation client
    /// can grow or shrink the pane.
    /// </summary>
    void UIAAutomation.Provider.ITransformProvider.Resize(double width, double height)
    {
        DropDownBase ventana = pane.OwnerDropDown.DropDownControl;
        int addedWidth = (int)width - ventana.Width;
        int addedHeight = (int)height - ventana.Height;

        var press = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
        OnMouseDown(press);
        this.ResizeBy(pane.OwnerDropDown.IsRightToLeft ? -addedWidth : addedWidth, pane.GripOnTop ? -addedHeight : addedHeight);
        OnMouseUp(press);
    }

    void UIAAutomation.Provider.ITransformProvider.Rotate(double degrees)
    {
    }

    #endregion
}

internal class GroupPopupPane : XRibbonDropDownPane
{
    internal GroupPopupPane(XRibbonDropDownBase owner)
        : base(owner)
    {
    }

    /// <summary>
    /// Only the Items list type is supported here; every other type returns null.
    /// </summary>
    internal override ElementList GetItemList(ItemListType listType)
    {
        switch (listType)
        {
            case ItemListType.Items:
                return Children;
        }
        return null;
    }

    internal override void ApplyStyles(XStyleSet styleSet)
    {
        Style = styleSet[XRibbonStyles.GroupPopup];

        // Only the first child is styled, and only when it is an XRibbonGroup. Children must be
        // non-empty before this call.
        var child = Children[0] as XRibbonGroup;
        if (child != null)
        {
            child.ApplyGroupStyles(styleSet);
        }
    }
}
