/*
 * Implements an outline as a flat, indented list in the viewer pane. An OutlineController stacks
 * one OutlineNodeItem per entry in document order, and each entry with children owns an
 * OutlineExpandButton. Expanding and collapsing never remove items: they toggle IsParticipating on
 * the deeper-level entries that follow a node, so each node's stored index must match its position
 * in the list. The controller builds DirectWrite text layouts and indents lazily while arranging.
 * Entries measure their height from those layouts and draw themselves and their button, and mouse
 * and keyboard input changes the selection or expansion, or navigates to an entry's link target
 * through the pane. OutlineHost wraps an OutlineItem in a PageRenderer as panel content.
 */
using System;

using C1.Win.FlexViewer;

using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Util.DX.DirectWrite;

using Color = System.Drawing.Color;

/// <summary>
/// Expand/collapse glyph placed at the right of an outline entry. It tracks a pressed state for
/// drawing and forwards clicks to its owning OutlineNodeItem.
/// </summary>
internal class OutlineExpandButton : LayoutItem
{
    /// <summary>
    /// Owning entry. Its Parent is cast to the OutlineController whose Items the expand and
    /// collapse walks use.
    /// </summary>
    private OutlineNodeItem _outlineItem;

    public OutlineExpandButton(OutlineNodeItem outlineItem)
    {
        _outlineItem = outlineItem;
        IsCollapsed = false;
    }

    internal override bool IsHitTestable
    {
        get { return true; }
    }
    internal override bool IsDraggable
    {
        get { return true; }
    }
    internal override bool HasHighPriority
    {
        get { return true; }
    }
    internal override bool InvalidatesOnPress
    {
        get { return true; }
    }

    /// <summary>
    /// TryActivate runs on the owning entry for every press, whatever the button or hit test. A
    /// left or right press inside the button sets Defaults, which DrawOverlay reads as the pressed
    /// state, and the matching release clears it. A left click or double click toggles one level,
    /// while a right one expands or collapses the whole subtree.
    /// </summary>
    internal override void AccumulateOffset(MouseArgs context)
    {
        switch (context.EventType)
        {
            case MouseActions.MouseDown:
                _outlineItem.TryActivate();
                if (context.IsLeftButton || context.IsRightButton)
                {
                    if (context.HitTest)
                    {
                        Defaults = true;
                        context.Handled = true;
                    }
                }
                break;
            case MouseActions.MouseUp:
                if (context.IsLeftButton || context.IsRightButton)
                {
                    if (context.HitTest)
                    {
                        Defaults = false;
                        context.Handled = true;
                    }
                }
                break;
            case MouseActions.MouseMove:
                // Moving over the button always shows the hand cursor and marks the event handled.
                context.UseHandCursor = true;
                context.Handled = true;
                break;
            case MouseActions.Click:
            case MouseActions.DoubleClick:
                if (context.IsLeftButton)
                {
                    // Expand and Collapse work on the controller's flat item list, so the entry's
                    // Parent must be that controller.
                    OutlineController controller = (OutlineController)_outlineItem.Parent;
                    if (_outlineItem.IsExpanded)
                        _outlineItem.Collapse(controller.Items);
                    else
                        _outlineItem.Expand(controller.Items);
                    context.Handled = true;
                }
                else if (context.IsRightButton)
                {
                    OutlineController controller = (OutlineController)_outlineItem.Parent;
                    if (_outlineItem.IsExpanded)
                        _outlineItem.CollapseAll(controller.Items);
                    else
                        _outlineItem.ExpandAll(controller.Items);
                    context.Handled = true;
                }
                break;
        }

        base.AccumulateOffset(context);
    }

    internal override void ScaleSize(ref float width, ref float height, float zoomFactor)
    {
        // A cached size accepted by TryReuseSize is kept. Otherwise each dimension still 0 becomes
        // the normal expand image plus 4 units of padding on each side, times the zoom. For
        // example, a 16-unit image at zoom 1.5 gives 36. The normal expand image sets the size in
        // every state.
        if (TryReuseSize(ref width, ref height, zoomFactor))
            return;

        EffectImage image = ((C1FlexViewerPane)Host).paneExtension[C1FlexViewerPane.StyleEffect.OutlineButtonExpandNormal];

        if (width == 0)
            width = (image.Width + 8) * zoomFactor;
        if (height == 0)
            height = (image.Height + 8) * zoomFactor;
    }

    internal override void DrawOverlay(float x, float y, C1.Util.DX.RectF validClipRect)
    {
        RectF newRenderRect = Bounds;
        newRenderRect.Offset(x, y);
        validClipRect.IntersectFast(ref newRenderRect);

        if (validClipRect.HasSpace)
        {
            DirectRenderHost host = Host;
            DeviceContext context = host.DeviceContext;
            SolidColorBrush brush = host.SolidBrush;

            C1FlexViewerPane.PaneExtension itemStyles = ((C1FlexViewerPane)host).paneExtension;

            // The caller has already set a zoom transform, so the rectangle is brought back to
            // unzoomed units before drawing.
            newRenderRect.Scale(1 / Scale);

            // The expand images are used while the entry is collapsed and the collapse images
            // while it is expanded. Pressed wins over hot, and hot wins over normal.
            var style = !_outlineItem.IsExpanded
                ? (Defaults
                    ? itemStyles[C1FlexViewerPane.StyleEffect.OutlineButtonExpandPressed]
                    : IsActive
                        ? itemStyles[C1FlexViewerPane.StyleEffect.OutlineButtonExpandHot]
                        : itemStyles[C1FlexViewerPane.StyleEffect.OutlineButtonExpandNormal])
                : (Defaults
                    ? itemStyles[C1FlexViewerPane.StyleEffect.OutlineButtonCollapsePressed]
                    : IsActive
                        ? itemStyles[C1FlexViewerPane.StyleEffect.OutlineButtonCollapseHot]
                        : itemStyles[C1FlexViewerPane.StyleEffect.OutlineButtonCollapseNormal]);

            // The 4-unit offset matches the padding added on each side in ScaleSize.
            context.DrawImage(
                style.Image, new Point2F(newRenderRect.Left + 4, newRenderRect.Top + 4), InterpolationMode.Linear, CompositeMode.SourceOver);
        }
    }
}

/// <summary>
/// One outline entry: its caption, link target, nesting level and position in the controller's flat
/// list, plus an optional expand button. Hidden entries stay in the list with IsParticipating
/// false.
/// </summary>
internal class OutlineNodeItem : PresenterItem
{
    private string _caption;
    private C1.Win.Document.C1LinkTargetBase _target;
    private int _level;
    private TextLayout1 _textLayout;
    private float _leftOffset;
    /// <summary>
    /// Must equal the entry's position in the controller's Items, since selection and every expand
    /// and collapse walk rely on it.
    /// </summary>
    private int _index;
    private OutlineExpandButton _expanderButton;
    /// <summary>
    /// Remembered expansion state. Collapse leaves the children's flags alone, so a later Expand
    /// restores the subtrees that were open.
    /// </summary>
    private bool _expanded = true;

    public OutlineNodeItem(int level, int index, bool hasChildren, string caption, C1.Win.Document.C1LinkTargetBase target)
    {
        _caption = caption;
        _target = target;
        _level = level;
        _index = index;

        // Only entries created with children get a button. HasExpandButton is the test the expand
        // and collapse walks use before recursing.
        if (hasChildren)
        {
            _expanderButton = new OutlineExpandButton(this);
            AddChild(_expanderButton, Presenters.Right);
        }
    }

    /// <summary>
    /// The text layout is released both on disposal and when the host changes. In this file it is
    /// set again only by the controller's ArrangeStack, after ReleaseLayouts has cleared the
    /// controller's flag.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        ReleaseTextLayout();
    }

    internal override void OnHostChanged()
    {
        base.OnHostChanged();
        ReleaseTextLayout();
    }

    internal string Text
    {
        get { return _caption; }
    }

    internal int Level
    {
        get { return _level; }
    }

    internal bool HasExpandButton
    {
        get { return _expanderButton != null; }
    }

    internal bool IsExpanded
    {
        get { return _expanded; }
    }

    /// <summary>
    /// Reads false for a hidden entry even if its index is selected. Setting false does nothing,
    /// and setting true on a hidden entry is ignored.
    /// </summary>
    internal bool IsSelected
    {
        get
        {
            if (!IsParticipating)
                return false;
            OutlineController container = Parent as OutlineController;
            return container != null && container.SelectedIndex == _index;
        }

        set
        {
            if (IsParticipating)
            {
                OutlineController container = Parent as OutlineController;
                if (value && container != null)
                {
                    container.SelectedIndex = _index;
                }
            }
        }
    }

    /// <summary>
    /// Shows the direct children that follow this entry and, for each child left expanded, its own
    /// children in turn. The walk ends at the first entry at this entry's level or above. Example:
    /// levels 0,1,2,1,0 starting at this entry show both level-1 entries, show the level-2 entry
    /// only if its parent is expanded, and stop at the next 0.
    /// </summary>
    internal void Expand(OwnedItemCollection list)
    {
        _expanded = true;
        int level = _level + 1;
        for (int i = _index + 1; i < list.Count; i++)
        {
            // Every entry in the list is assumed to be an OutlineNodeItem. Deeper entries are skipped
            // here and are handled by the recursive call.
            var outline = list[i] as OutlineNodeItem;
            if (outline.Level == level)
            {
                outline.IsParticipating = true;

                if (outline.HasExpandButton && outline.IsExpanded)
                {
                    outline.Expand(list);
                }
            }
            else if (outline.Level < level)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Like Expand, but it recurses into every child with a button regardless of the child's stored
    /// state. The whole subtree ends up visible and marked expanded.
    /// </summary>
    internal void ExpandAll(OwnedItemCollection list)
    {
        _expanded = true;

        int level = _level + 1;
        for (int i = _index + 1; i < list.Count; i++)
        {
            OutlineNodeItem child = (OutlineNodeItem)list[i];
            if (child.Level == level)
            {
                child.IsParticipating = true;

                if (child.HasExpandButton)
                {
                    child.ExpandAll(list);
                }
            }
            else if (child.Level < level)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Hides every deeper entry that follows, up to the next entry at this level or above, without
    /// touching the children's own expansion flags.
    /// </summary>
    internal void Collapse(OwnedItemCollection list)
    {
        _expanded = false;
        int level = _level + 1;
        for (int i = _index + 1; i < list.Count; i++)
        {
            OutlineNodeItem child = (OutlineNodeItem)list[i];
            if (child.Level < level)
            {
                break;
            }
            else
            {
                child.IsParticipating = false;
            }
        }
    }

    /// <summary>
    /// Hides the direct children and recurses into each child that has a button, so every
    /// descendant is hidden and marked collapsed. A later Expand then shows only one level.
    /// </summary>
    internal void CollapseAll(OwnedItemCollection list)
    {
        _expanded = false;
        int level = _level + 1;
        for (int i = _index + 1; i < list.Count; i++)
        {
            OutlineNodeItem child = (OutlineNodeItem)list[i];
            if (child.Level == level)
            {
                child.IsParticipating = false;
                if (child.HasExpandButton)
                {
                    child.CollapseAll(list);
                }
            }
            else if (child.Level < level)
            {
                break;
            }
        }
    }

    /// <summary>
    /// The indent is in unzoomed units. It serves both as the left-to-right text offset and as the
    /// reference for placing the connector line.
    /// </summary>
    internal void SetIndent(float offset)
    {
        _leftOffset = offset;
    }

    internal void SetTextLayout(TextLayout1 layout)
    {
        _textLayout = layout;
    }

    internal void ReleaseTextLayout()
    {
        // The field is cleared before disposing so that ScaleSize no longer measures the disposed
        // layout. RequestLayout then asks for a new measure.
        TextLayout1 layout = _textLayout;
        if (layout != null)
        {
            _textLayout = null;
            layout.Dispose();
            RequestLayout();
        }
    }

    internal override bool IsHitTestable
    {
        get { return true; }
    }

    internal override bool IsDraggable
    {
        get
        {
            return true;
        }
    }

    internal override bool HasHighPriority
    {
        get
        {
            return true;
        }
    }

    internal override void AccumulateOffset(MouseArgs context)
    {
        // A left click selects the entry and navigates. A left or right press that hits the entry
        // selects it, and TryActivate runs on every press. All events then reach the base class.
        switch (context.EventType)
        {
            case MouseActions.Click:
                if (context.IsLeftButton)
                {
                    IsSelected = true;
                    RaiseClick();
                    context.Handled = true;
                }
                break;
            case MouseActions.MouseDown:
                TryActivate();
                if ((context.IsLeftButton || context.IsRightButton) && context.HitTest)
                {
                    IsSelected = true;
                    context.Handled = true;
                }
                break;
        }
        base.AccumulateOffset(context);
    }

    internal void RaiseClick()
    {
        // Handlers of OnOutlineClicked receive the entry's target and may cancel. Navigation uses
        // the args' LinkTarget as it stands after the handlers ran.
        C1FlexViewerPane pane = (C1FlexViewerPane)Host;
        OutlineClickedEventArgs e = new OutlineClickedEventArgs(_target);
        pane.OnOutlineClicked(e);
        if (!e.Cancel)
        {
            pane.NavigateLink(e.LinkTarget);
        }
    }

    internal override void ScaleSize(ref float width, ref float height, float zoomFactor)
    {
        // Whether to remeasure is decided before the base call can change the sizes. Only when the
        // stack fixed the width and left the height at 0 is the text wrapped to that width and the
        // height derived from it.
        bool recalculate = height == 0 && width > 0;

        base.ScaleSize(ref width, ref height, zoomFactor);

        C1FlexViewerPane pane = Host as C1FlexViewerPane;

        if (_textLayout != null && pane != null)
        {
            // The reading direction is set on every measure, so a change of IsRightToLeft takes
            // effect.
            _textLayout.SetReadingDirection(!IsRightToLeft ? ReadingDirection.LeftToRight : ReadingDirection.RightToLeft);

            if (recalculate)
            {
                float tmpWidth = width;

                //Take into account button width and the spacin between it and the outline text.
                if (_expanderButton != null)
                {
                    tmpWidth -= _expanderButton.RectWidth;
                    // Space between button and the text
                    tmpWidth += zoomFactor * 4;
                }

                // The wrap width is in unzoomed units: width over zoom, less the indent and the
                // right padding, but at least 16. Example: width 200 at zoom 1, no button, indent
                // 20 and padding 10 give 170. Text 15 high with vertical padding 4 then gives a
                // height of 23.
                _textLayout.SetMaxWidth(Math.Max(16, tmpWidth / zoomFactor - _leftOffset - pane.OutlineRightPadding));
                TextMetrics txtMetrics = new TextMetrics();
                _textLayout.GetMetrics(ref txtMetrics);

                height = Math.Max(height, (pane.OutlineVerticalPadding * 2 + txtMetrics.Height) * zoomFactor);
            }
        }
    }

    internal override void DrawOverlay(float x, float y, RectF validClipRect)
    {
        RectF newRenderRect = Bounds;
        newRenderRect.Offset(x, y);
        validClipRect.IntersectFast(ref newRenderRect);

        if (validClipRect.HasSpace)
        {
            DirectRenderHost host = Host;
            C1FlexViewerPane pane = (C1FlexViewerPane)host;

            bool rtl = IsRightToLeft;
            RectF renderRect = newRenderRect;

            // IsTopmost selects the hot colors, with a separate pair when the entry is also
            // selected. A transparent color (alpha 0) skips the fill or the text.
            Color textColor = Color.Empty;
            Color backColor = Color.Empty;

            // render local view properties
            if (IsTopmost)
            {
                if (IsSelected)
                {
                    textColor = pane.OutlineForeColorHotSelected;
                    backColor = pane.OutlineBackColorHotSelected;
                }
                else
                {
                    textColor = pane.OutlineForeColorHot;
                    backColor = pane.OutlineBackColorHot;
                }
            }
            else if (IsSelected)
            {
                textColor = pane.OutlineForeColorSelected;
                backColor = pane.OutlineBackColorSelected;
            }
            else
            {
                textColor = pane.OutlineForeColorNormal;
                backColor = pane.OutlineBackColorNormal;
            }

            DeviceContext context = host.DeviceContext;
            SolidColorBrush brushText = host.SolidBrush;
            // Everything below is clipped to the visible part of the entry, and Clear fills only
            // that clipped area with the background.
            context.PushAxisAlignedClip(validClipRect, AntialiasMode.Aliased);


            if (backColor.A != 0)
                context.Clear(new ColorF(backColor));

            // The button's width is taken off the text area on the right in left-to-right layout,
            // and on the left in right-to-left layout.
            if (_expanderButton != null)
            {
                if (!rtl)
                {
                    renderRect.Right -= _expanderButton.RectWidth;
                }
                else
                {
                    renderRect.Left += _expanderButton.RectWidth;
                }
            }

            var zoom = Scale;

            // From here, drawing uses unzoomed coordinates under a zoom transform, which the
            // button's DrawOverlay also expects. The transform is reset to identity before the
            // clip is popped.
            context.Transform = Matrix3x2.Scale(zoom);

            renderRect.Scale(1 / zoom);

            if (textColor.A != 0)
            {
                brushText.SetColor(new ColorF(textColor));

                float offset;

                if (!rtl)
                {
                    offset = _leftOffset;
                }
                else
                {
                    // In right-to-left layout the text starts at the right padding from the left
                    // edge, or 4 units closer when a button sits there.
                    offset = pane.OutlineRightPadding;

                    if (_expanderButton != null)
                    {
                        offset -= 4; // Space between the button and the text.
                    }
                }


                context.DrawTextLayout(
                   new Point2F(renderRect.Left + offset, renderRect.Top + pane.OutlineVerticalPadding),
                   _textLayout,
                   brushText,
                   DrawTextOptions.None);

                // Entries below the top level get a 1-unit-wide vertical connector line across
                // their full height. It sits OutlineLineGap units before the indent, mirrored in
                // right-to-left layout. For example, indent 30 and gap 8 place it from 22 to 23
                // units past the left edge. The line is drawn only when the text is drawn.
                if (_level > 0)
                {
                    Color lineColor = pane.OutlineLineColor;
                    if (lineColor.A != 0)
                    {
                        if (!rtl)
                        {
                            renderRect.Left += _leftOffset - pane.OutlineLineGap;
                            renderRect.Right = renderRect.Left + 1;
                        }
                        else
                        {
                            renderRect.Right -= _leftOffset - pane.OutlineLineGap;
                            renderRect.Left = renderRect.Right - 1;
                        }

                        brushText.SetColor(new ColorF(lineColor));

                        context.FillRectangle(renderRect, brushText);
                    }
                }
            }

            if (_expanderButton != null)
            {
                // The button draws at the entry's origin, under the zoom transform and clip still
                // in effect here.
                _expanderButton.DrawOverlay(newRenderRect.Left, newRenderRect.Top, validClipRect);
            }

            //Set the tranformation matrix to the initial state.
            context.Transform = Matrix3x2.Identity;

            context.PopAxisAlignedClip();
        }
    }
}



/// <summary>
/// Stack of outline entries in document order that owns the selection, the lazy creation of text
/// layouts and indents, and keyboard commands. Every item in Items is cast to OutlineNodeItem.
/// </summary>
internal class OutlineController : StackLayoutEngine
{
    private C1FlexViewerPane _pane;
    /// <summary>
    /// True once ArrangeStack has built the text layouts and indents. ReleaseLayouts and Dispose
    /// clear it.
    /// </summary>
    private bool _textLayoutCreated;
    /// <summary>
    /// -1 means nothing is selected.
    /// </summary>
    private int _selectedIndex = -1;

    public OutlineController(C1FlexViewerPane pane)
    {
        _pane = pane;
    }

    public override void Dispose()
    {
        _textLayoutCreated = false;
        base.Dispose();
    }

    internal int SelectedIndex
    {
        get { return _selectedIndex; }
        set
        {
            // Values are capped at the last index, so with no items any value becomes -1. A change
            // scrolls the new item into view, clears the pane's active item and invalidates the
            // layout.
            value = Math.Min(value, Items.Count - 1);
            if (_selectedIndex != value)
            {
                _selectedIndex = value;

                if (value >= 0)
                {
                    _pane.OutlineView.ScrollIntoView(Items[value], 0f, 15f, -1f, -1f);
                }

                if (_pane.activeItem != null)
                {
                    _pane.activeItem.IsActive = false;
                }

                base.InvalidateLayout();
            }
        }
    }

    internal void ReleaseLayouts()
    {
        // Disposes every entry's text layout and clears the flag, so the next ArrangeStack builds
        // them anew. Nothing happens if they were never built.
        if (_textLayoutCreated)
        {
            _textLayoutCreated = false;
            OwnedItemCollection items = Items;
            for (int i = 0; i < items.Count; i++)
            {
                ((OutlineNodeItem)items[i]).ReleaseTextLayout();
            }
            RequestLayout();
        }
    }

    internal void UpdateIndents()
    {
        // Recomputes indents from the pane's settings without rebuilding layouts. Before the first
        // build, ArrangeStack sets them instead. Levels 0 and 1 use fixed indents, and deeper
        // levels step from the level-1 indent: with OutlineIndent_1 at 20 and a step of 16, level
        // 3 gets 2 × 16 + 20 = 52. This switch matches the one in ArrangeStack.
        if (_textLayoutCreated)
        {
            OwnedItemCollection items = Items;
            for (int i = 0; i < items.Count; i++)
            {
                OutlineNodeItem item = (OutlineNodeItem)items[i];
                switch (item.Level)
                {
                    case 0:
                        item.SetIndent(_pane.OutlineIndent_0);
                        break;
                    case 1:
                        item.SetIndent(_pane.OutlineIndent_1);
                        break;
                    default:
                        item.SetIndent((item.Level - 1) * _pane.OutlineIndentStep + _pane.OutlineIndent_1);
                        break;
                }
            }
            RequestLayout();
        }
    }

    internal override bool AcceptsActivation
    {
        get { return true; }
    }

    internal override bool IsHitTestable
    {
        get
        {
            return true;
        }
    }

    internal override bool IsDraggable
    {
        get
        {
            return true;
        }
    }

    internal override void RouteMouseDown(CommandArgs context)
    {
        // Claims the listed commands on the down stroke without acting on them; RouteMouseUp
        // carries them out. The thumbnails toggle is claimed only when the pane can show
        // thumbnails.
        switch (context.CommandId)
        {
            case CommandIds.ButtonEscape:
            case CommandIds.ButtonActivate:
            case CommandIds.ButtonClose:
            case CommandIds.ListPrevPage:
            case CommandIds.ListNextPage:
            case CommandIds.ListLastItem:
            case CommandIds.ListFirstItem:
            case CommandIds.ButtonEnter:
            case CommandIds.ListPrevItem:
            case CommandIds.ButtonSpace:
            case CommandIds.ListNextItem:
            case CommandIds.ButtonEnterShift:
            case CommandIds.ButtonSpaceShift:
            case CommandIds.ToggleOutlines:
                context.Handled = true;
                break;
            case CommandIds.ToggleThumbnails:
                if (_pane.CanShowThumbnails)
                {
                    context.Handled = true;
                }
                break;
        }
    }

    internal override void RouteMouseUp(CommandArgs context)
    {
        int index;
        // Runs the command on release. Navigation moves SelectedIndex over visible entries only,
        // with index 0 as the fallback when no visible entry is found. The expand and collapse
        // walks here never hide entry 0, since they only touch entries after a node.
        switch (context.CommandId)
        {
            case CommandIds.ButtonEscape:
                _pane.FocusActivePane(false);
                context.Handled = true;
                break;
            case CommandIds.ButtonClose:
            case CommandIds.ToggleOutlines:
                _pane.ShowOutlines = false;
                context.Handled = true;
                break;
            case CommandIds.ToggleThumbnails:
                if (_pane.CanShowThumbnails)
                {
                    // The command is claimed whenever thumbnails can be shown, but thumbnails are
                    // toggled only for a paginated document that has pages.
                    if (_pane.HasPages && _pane.Paginated)
                    {
                        _pane.ShowThumbnails = !_pane.ShowThumbnails;
                    }
                    context.Handled = true;
                }
                break;
            case CommandIds.ButtonActivate:
                // Activate navigates only if the selected entry is visible.
                if (SelectedIndex >= 0)
                {
                    OutlineNodeItem outline = (OutlineNodeItem)Items[SelectedIndex];
                    if (outline.IsParticipating)
                    {
                        outline.RaiseClick();
                    }
                }
                context.Handled = true;
                break;
            case CommandIds.ButtonEnter:
            case CommandIds.ButtonSpace:
                // Enter and Space toggle one level of the selected entry, and with Shift they
                // expand or collapse its whole subtree. Entries without a button are left
                // unchanged.
                if (SelectedIndex >= 0)
                {
                    OutlineNodeItem outline = (OutlineNodeItem)Items[SelectedIndex];
                    if (outline.HasExpandButton)
                    {
                        if (!outline.IsExpanded)
                        {
                            outline.Expand(Items);
                        }
                        else
                        {
                            outline.Collapse(Items);
                        }
                    }
                }

                context.Handled = true;
                break;
            case CommandIds.ButtonEnterShift:
            case CommandIds.ButtonSpaceShift:
                if (SelectedIndex >= 0)
                {
                    OutlineNodeItem outline = (OutlineNodeItem)Items[SelectedIndex];
                    if (outline.HasExpandButton)
                    {
                        if (!outline.IsExpanded)
                        {
                            outline.ExpandAll(Items);
                        }
                        else
                        {
                            outline.CollapseAll(Items);
                        }
                    }
                }

                context.Handled = true;
                break;
            case CommandIds.ListFirstItem:
                SelectedIndex = 0;
                context.Handled = true;
                break;
            case CommandIds.ListLastItem:
                // Scans back to the last visible entry. The loop stops at 0 without testing it.
                for (index = Items.Count - 1; index > 0; --index)
                {
                    if (Items[index].IsParticipating)
                        break;
                }

                SelectedIndex = index;
                context.Handled = true;
                break;
            case CommandIds.ListPrevItem:
                if (SelectedIndex <= 0)
                    SelectedIndex = 0;
                else
                {
                    for (index = SelectedIndex - 1; index > 0; --index)
                    {
                        if (Items[index].IsParticipating)
                            break;
                    }
                    SelectedIndex = index;
                }
                context.Handled = true;
                break;
            case CommandIds.ListPrevPage:
                if (SelectedIndex <= 0)
                    SelectedIndex = 0;
                else
                {
                    // Walks back from the selected entry to the first visible entry whose top lies
                    // more than one view height above the selected entry's bottom. Example: a
                    // bottom of 500 and view height of 300 stop at the first visible entry with
                    // top below 200. If none exists, 0 is selected.
                    index = SelectedIndex;
                    float bottom = Items[index].RectBottom;
                    float delta = _pane.OutlineView.RectHeight;
                    for (--index; index >= 0; --index)
                    {
                        LayoutItem item = Items[index];
                        if (item.IsParticipating && bottom - item.RectTop > delta)
                            break;
                    }
                    if (index < 0)
                        index = 0;
                    SelectedIndex = index;
                }
                context.Handled = true;
                break;
            case CommandIds.ListNextPage:
                if (SelectedIndex < 0)
                    SelectedIndex = 0;
                else
                {
                    // Mirrors the page-up walk going down. Past the end, it falls back to the last
                    // visible entry.
                    index = SelectedIndex;
                    float top = Items[index].RectTop;
                    float delta = _pane.OutlineView.RectHeight;
                    for (++index; index < Items.Count; ++index)
                    {
                        LayoutItem item = Items[index];
                        if (item.IsParticipating && item.RectBottom - top > delta)
                            break;
                    }
                    if (index >= Items.Count)
                    {
                        index = Items.Count - 1;
                        for (; index > 0; --index)
                        {
                            if (Items[index].IsParticipating)
                                break;
                        }
                    }
                    if (index < 0)
                        index = 0;
                    SelectedIndex = index;
                }
                context.Handled = true;
                break;
            case CommandIds.ListNextItem:
                if (SelectedIndex < 0)
                    SelectedIndex = 0;
                else
                {
                    for (index = SelectedIndex + 1; index < Items.Count; ++index)
                    {
                        if (Items[index].IsParticipating)
                            break;
                    }
                    // With no visible entry after the selection, the last visible entry is chosen,
                    // which may be the current one.
                    if (index >= Items.Count)
                    {
                        index = Items.Count - 1;
                        for (; index > 0; --index)
                        {
                            if (Items[index].IsParticipating)
                                break;
                        }
                    }

                    if (index < 0)
                        index = 0;

                    SelectedIndex = index;
                }
                context.Handled = true;
                break;
        }
    }

    internal override void AccumulateOffset(MouseArgs context)
    {
        // Any press inside the outline tries to activate the panel before the base class routes
        // the event.
        if (context.EventType == MouseActions.MouseDown)
        {
            TryActivate();
        }

        base.AccumulateOffset(context);
    }

    internal override void ArrangeStack(ref float width, ref float height, float zoomFactor)
    {
        OwnedItemCollection outlines = Items;
        // Text layouts are built once, on the first arrange that has items, and kept until
        // ReleaseLayouts. Level 0 is bold, level 1 semi-bold and deeper levels normal, all in the
        // pane's outline font family and size.
        if (!_textLayoutCreated && outlines.Count > 0)
        {
            System.Drawing.Font font = _pane.EffectiveOutlineFont();
            string fontFamilyName = font.FontFamily.Name;
            // Example: 9 pt becomes 12 pixels at 96 pixels per inch.
            float fontSize = (font.SizeInPoints * 96) / 72; //Points => Pixels

            C1.Util.DX.DirectWrite.Factory1 factory = _pane.DWriteFactory;
            var culture = System.Globalization.CultureInfo.CurrentUICulture.Name;

            TextFormat format0 = factory.CreateTextFormat(fontFamilyName, null, FontWeight.Bold, FontStyle.Normal, FontStretch.Normal, fontSize, culture);
            TextFormat format1 = factory.CreateTextFormat(fontFamilyName, null, FontWeight.SemiBold, FontStyle.Normal, FontStretch.Normal, fontSize, culture);
            TextFormat format2 = factory.CreateTextFormat(fontFamilyName, null, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal, fontSize, culture);

            for (int i = 0; i < outlines.Count; i++)
            {
                OutlineNodeItem outline = (OutlineNodeItem)outlines[i];
                TextFormat fmt;
                switch (outline.Level)
                {
                    case 0:
                        fmt = format0;
                        outline.SetIndent(_pane.OutlineIndent_0);
                        break;
                    case 1:
                        fmt = format1;
                        outline.SetIndent(_pane.OutlineIndent_1);
                        break;
                    default:
                        fmt = format2;
                        outline.SetIndent((outline.Level - 1) * _pane.OutlineIndentStep + _pane.OutlineIndent_1);
                        break;
                }
                // Layouts start unbounded; ScaleSize sets the wrap width once the stack fixes the
                // entry width.
                outline.SetTextLayout(TextLayout1.Create(factory, outline.Text, fmt, float.PositiveInfinity, float.PositiveInfinity));
            }
            // The three formats are disposed after every layout has been created from them.
            format0.Dispose();
            format1.Dispose();
            format2.Dispose();

            _textLayoutCreated = true;
        }

        base.ArrangeStack(ref width, ref height, zoomFactor);
    }
}

internal class OutlineHost : PanelStateBase
{
    /// <summary>
    /// Aligns the panel to the far horizontal and near vertical edge. Its content is a PageRenderer
    /// for the given outline, and Initialize runs after the renderer is constructed and before it
    /// becomes the content.
    /// </summary>
    public OutlineHost(OutlineItem outline)
    {
        HorizontalAlignment = Alignment.Far;
        VerticalAlignment = Alignment.Near;
        PageRenderer renderer = new PageRenderer(outline);
        outline.Initialize();
        Content = renderer;
    }
}
