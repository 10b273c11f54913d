/*
 * Stacks child items in a single line, vertically when Direction is Vertical and horizontally
 * otherwise, then aligns them and optionally stretches or spreads them. Alignment always governs
 * the horizontal axis and SecondaryAlignment the vertical one, so which of the two runs along the
 * stack depends on Direction. The property setters call RequestLayout only on change. ArrangeStack
 * measures any side whose given size is 0 or less and arranges into a positive one. It sizes each
 * participating item, can retry with the full length, resizes items to fill the stack, and assigns
 * positions in order, optionally reversed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using C1.Util.DX;

internal class StackLayoutEngine : LayoutContainer
{
    private Alignment _alignment;
    private Alignment _secondaryAlignment;

    public StackLayoutEngine()
      : base()
    {
    }

    /// <summary>
    /// Direction, Reverse and Fill are stored as bits in the inherited flags, and ArrangeStack
    /// reads the same bits directly.
    /// </summary>
    public FlowDirection Direction
    {
      get
      {
        return HasFlags(64U) ? FlowDirection.Vertical : FlowDirection.Horizontal;
      }
      set
      {
        if (!UpdateFlag(64U, value == FlowDirection.Vertical))
          return;
        RequestLayout();
      }
    }

    public bool Reverse
    {
      get
      {
        return HasFlags(128U);
      }
      set
      {
        if (!UpdateFlag(128U, value))
          return;
        RequestLayout();
      }
    }

    public bool Fill
    {
      get
      {
        return HasFlags(256U);
      }
      set
      {
        if (!UpdateFlag(256U, value))
          return;
        // Fill only matters when the along-stack alignment is Stretch: Alignment when horizontal,
        // SecondaryAlignment when vertical. So the flag always changes, but layout is requested
        // only in that case.
        bool flag = HasFlags(64U);
        if (!((!flag && _alignment == Alignment.Stretch) || (flag && _secondaryAlignment == Alignment.Stretch)))
          return;
        RequestLayout();
      }
    }

    /// <summary>
    /// The horizontal alignment: across the stack when vertical and along it when horizontal.
    /// ArrangeStack mirrors it for IsRightToLeft.
    /// </summary>
    public Alignment Alignment
    {
      get
      {
        return _alignment;
      }
      set
      {
        if (_alignment == value)
          return;
        _alignment = value;
        RequestLayout();
      }
    }

    /// <summary>
    /// The vertical alignment: along the stack when vertical and across it when horizontal. It is
    /// never mirrored.
    /// </summary>
    public Alignment SecondaryAlignment
    {
      get
      {
        return _secondaryAlignment;
      }
      set
      {
        if (_secondaryAlignment == value)
          return;
        _secondaryAlignment = value;
        RequestLayout();
      }
    }

    /// <summary>
    /// Measures when width or height is zero or less, otherwise arranges items in the given size;
    /// IsRightToLeft mirrors alignment and, horizontally, order.
    /// </summary>
    internal override void ArrangeStack(ref float width, ref float height, float scaleFactor)
    {
        if (TryReuseSize(ref width, ref height, scaleFactor))
        {
            return;
        }

        bool fillsWidth = width > 0f;
        bool fillsHeight = height > 0f;
        bool reverse = IsRightToLeft;
        // right and bottom are inset amounts, so the far content edges are width - right and
        // height - bottom.
        Insets.GetExtents(out float left, out float top, out float right, out float bottom, scaleFactor, reverse);
        float horizontalInsets = left + right;
        float verticalInsets = top + bottom;
        // When measuring, width and height start as the insets, and item sizes are added to them
        // later.
        if (!fillsWidth) { width = horizontalInsets; }
        if (!fillsHeight) { height = verticalInsets; }
        IList<LayoutItem> items = Items.ItemList;
        int lastIndex = items.Count - 1;
        int count = 0;
        float totalHeight = 0f;
        float totalWidth = 0f;
        float itemWidth = 0f;
        float itemHeight = 0f;
        Alignment alignment = LayoutMath.MirrorAlignment(_alignment, reverse);
        bool reverseOrder = HasFlags(128U);
        bool distribute = HasFlags(256U);

        if (HasFlags(64U))
        {
            // Items are stacked from top to bottom.
            bool fixedWidth = false;
            // Fill has an effect only when the height is filled and SecondaryAlignment is Stretch.
            distribute &= fillsHeight && _secondaryAlignment == Alignment.Stretch;
            // Filling the width with Stretch alignment gives every item the full content width, so
            // ScaleSize only has to measure heights.
            if (fillsWidth && alignment == Alignment.Stretch)
            {
                totalWidth = width - horizontalInsets;
                itemWidth = totalWidth;
                fixedWidth = true;
            }
            // First pass: each participating item is sized. An auto dimension is set to 0 so
            // ScaleSize measures it, and anything under half a unit before or after scaling
            // collapses the item.
            for (int i = 0; i <= lastIndex; i++)
            {
                LayoutItem item = items[i];
                if (!item.IsParticipating)
                {
                    continue;
                }
                bool collapse = false;
                if (fixedWidth)
                {
                    // With a shared width, an item whose scaled, rounded Margin is larger than the
                    // content width is collapsed.
                    collapse |= itemWidth < LayoutMath.Round(item.Margin * scaleFactor);
                }
                else if (item.AutoWidth)
                {
                    itemWidth = 0f;
                }
                else
                {
                    itemWidth = item.Width * scaleFactor;
                    collapse |= itemWidth < 0.5f;
                }
                if (item.AutoHeight)
                {
                    itemHeight = 0f;
                }
                else
                {
                    itemHeight = item.Height * scaleFactor;
                    collapse |= itemHeight < 0.5f;
                }
                if (!collapse)
                {
                    item.HasZeroSize = itemWidth == 0f || itemHeight == 0f;
                    item.ScaleSize(ref itemWidth, ref itemHeight, scaleFactor);
                    collapse = itemWidth < 0.5f || itemHeight < 0.5f;
                }
                if (collapse)
                {
                    item.Collapse();
                }
                else
                {
                    item.Bounds = new RectF(itemWidth, itemHeight);
                    // totalWidth keeps the widest item, totalHeight the sum of heights, and count
                    // the number of items kept.
                    if (!fixedWidth && itemWidth > totalWidth)
                    {
                        totalWidth = itemWidth;
                    }
                    totalHeight += itemHeight;
                    count++;
                }
            }
            if (count == 0)
            {
                // When every item collapsed, the retry below runs only if the height is filled,
                // SecondaryAlignment is Stretch and Fill is off. Each item is then tried at the
                // full content height.
                if (distribute || !fillsHeight || _secondaryAlignment != Alignment.Stretch)
                {
                    return;
                }
                for (int i = 0; i <= lastIndex; i++)
                {
                    LayoutItem item = items[i];
                    if (!item.IsParticipating)
                    {
                        continue;
                    }
                    bool collapse = false;
                    if (fixedWidth)
                    {
                        collapse |= itemWidth < LayoutMath.Round(item.Margin * scaleFactor);
                    }
                    else if (item.AutoWidth)
                    {
                        itemWidth = 0f;
                    }
                    else
                    {
                        itemWidth = item.Width * scaleFactor;
                        collapse |= itemWidth < 0.5f;
                    }
                    itemHeight = height - verticalInsets;
                    collapse |= itemHeight <= LayoutMath.Round(item.Padding * scaleFactor);
                    if (!collapse)
                    {
                        item.HasZeroSize = itemWidth == 0f;
                        item.ScaleSize(ref itemWidth, ref itemHeight, scaleFactor);
                        collapse = itemWidth < 0.5f || itemHeight < 0.5f;
                    }
                    if (collapse)
                    {
                        // A failed retry only clears HasZeroSize, since the first pass already
                        // collapsed the item.
                        item.HasZeroSize = false;
                    }
                    else
                    {
                        item.Bounds = new RectF(itemWidth, itemHeight);
                        if (!fixedWidth && itemWidth > totalWidth)
                        {
                            totalWidth = itemWidth;
                        }
                        totalHeight += itemHeight;
                        count++;
                    }
                }
                if (count == 0)
                {
                    return;
                }
            }
            float spacing = 0f;
            float gaps;
            // With Fill, the leftover height becomes the total gap, which is shared out while
            // placing. Otherwise the gaps are the spacing between the counted items.
            if (distribute)
            {
                gaps = height - verticalInsets - totalHeight;
            }
            else
            {
                spacing = VerticalSpacing * scaleFactor;
                gaps = spacing * (count - 1);
            }
            if (!fillsHeight)
            {
                // Measuring adds the items and gaps to the insets already in height.
                height += totalHeight + gaps;
            }
            else if (_secondaryAlignment == Alignment.Stretch && !distribute)
            {
                float remaining = height - verticalInsets - gaps;
                // With no room left after spacing, all visible items are collapsed and nothing is
                // placed.
                if (remaining <= 0f)
                {
                    for (int i = 0; i <= lastIndex; i++)
                    {
                        LayoutItem item = items[i];
                        if (!item.IsHidden)
                        {
                            item.Collapse();
                        }
                    }
                    return;
                }
                remaining -= totalHeight;
                // A difference of 0.7 or more is shared among the visible items in proportion to
                // their heights, from the last item back, so the first item takes what is left.
                // For heights 20 and 60 with 40 extra, the second item gets 60·40/80 = 30, making
                // 90, and the first gets 20·10/20 = 10, making 30. A negative difference shrinks
                // items the same way.
                if (Math.Abs(remaining) >= 0.7f)
                {
                    if (!fixedWidth)
                    {
                        totalWidth = 0f;
                    }
                    float previousTotal = totalHeight;
                    totalHeight = 0f;
                    for (int i = lastIndex; i >= 0; i--)
                    {
                        LayoutItem item = items[i];
                        if (item.IsHidden)
                        {
                            continue;
                        }
                        if (!fixedWidth)
                        {
                            itemWidth = item.AutoWidth ? 0f : item.RectWidth;
                        }
                        itemHeight = item.RectHeight;
                        float share = itemHeight * remaining / previousTotal;
                        previousTotal -= itemHeight;
                        remaining -= share;
                        itemHeight += share;
                        // An item shrunk below its scaled Padding is marked with a left of -1, and
                        // the placing loop collapses marked items.
                        if (itemHeight < LayoutMath.Round(item.Padding * scaleFactor))
                        {
                            item.SetLeft(-1f);
                        }
                        else
                        {
                            item.ScaleSize(ref itemWidth, ref itemHeight, scaleFactor);
                            item.Bounds = new RectF(itemWidth, itemHeight);
                            if (!fixedWidth && itemWidth > totalWidth)
                            {
                                totalWidth = itemWidth;
                            }
                            totalHeight += itemHeight;
                        }
                    }
                    // If no item kept a width after resizing, the method returns before placing.
                    if (totalWidth == 0f)
                    {
                        return;
                    }
                }
            }
            if (!fixedWidth)
            {
                width += totalWidth;
                // With Stretch alignment, narrower items are widened to the widest one. The
                // RectLeft == 0 test skips items marked with -1.
                if (alignment == Alignment.Stretch)
                {
                    for (int i = 0; i <= lastIndex; i++)
                    {
                        LayoutItem item = items[i];
                        if (!item.IsHidden && item.RectLeft == 0f && item.RectWidth != totalWidth)
                        {
                            itemWidth = totalWidth;
                            itemHeight = item.RectHeight;
                            item.ScaleSize(ref itemWidth, ref itemHeight, scaleFactor);
                            item.Bounds = new RectF(itemWidth, itemHeight);
                        }
                    }
                }
            }
            float y = top;
            // Center and Far shift the first item by half or all of the height not used by items
            // and gaps.
            if (fillsHeight)
            {
                if (_secondaryAlignment == Alignment.Center)
                {
                    y += (height - verticalInsets - totalHeight - gaps) / 2f;
                }
                else if (_secondaryAlignment == Alignment.Far)
                {
                    y += height - verticalInsets - totalHeight - gaps;
                }
            }
            for (int i = 0; i <= lastIndex; i++)
            {
                // Reverse flips order along the stack; the vertical order ignores IsRightToLeft.
                LayoutItem item = items[reverseOrder ? lastIndex - i : i];
                if (item.IsHidden)
                {
                    continue;
                }
                // Items marked during resizing are collapsed instead of placed.
                if (item.RectLeft < 0f)
                {
                    item.Collapse();
                }
                else
                {
                    item.SetTop(y);
                    y += item.RectHeight;
                    switch (alignment)
                    {
                        case Alignment.Near:
                        case Alignment.Stretch:
                            item.SetLeft(left);
                            break;
                        case Alignment.Center:
                            // Center puts the item in the middle of the content width, and Far
                            // aligns its right edge to width - right.
                            item.SetLeft((width - horizontalInsets - item.RectWidth) / 2f + left);
                            break;
                        case Alignment.Far:
                            item.SetLeft(width - right - item.RectWidth);
                            break;
                    }
                }
                // With Fill, the remaining gap is divided by the number of items still to come, so
                // the gaps come out even. A gap of 30 over three items gives 15, then 15, then 0
                // after the last item.
                if (distribute)
                {
                    count--;
                    spacing = count > 0 ? gaps / count : 0f;
                    gaps -= spacing;
                }
                y += spacing;
            }
        }
        else
        {
            // Items are stacked from left to right.
            bool fixedHeight = false;
            // This branch mirrors the vertical one with width and height swapped. Fill needs a
            // filled width and Alignment Stretch, and a filled height with SecondaryAlignment
            // Stretch gives every item the full content height.
            distribute &= fillsWidth && alignment == Alignment.Stretch;
            if (fillsHeight && _secondaryAlignment == Alignment.Stretch)
            {
                totalHeight = height - verticalInsets;
                itemHeight = totalHeight;
                fixedHeight = true;
            }
            for (int i = 0; i <= lastIndex; i++)
            {
                LayoutItem item = items[i];
                if (!item.IsParticipating)
                {
                    continue;
                }
                bool collapse = false;
                if (fixedHeight)
                {
                    collapse |= itemHeight < LayoutMath.Round(item.Padding * scaleFactor);
                }
                else if (item.AutoHeight)
                {
                    itemHeight = 0f;
                }
                else
                {
                    itemHeight = item.Height * scaleFactor;
                    collapse |= itemHeight < 0.5f;
                }
                if (item.AutoWidth)
                {
                    itemWidth = 0f;
                }
                else
                {
                    itemWidth = item.Width * scaleFactor;
                    collapse |= itemWidth < 0.5f;
                }
                if (!collapse)
                {
                    item.HasZeroSize = itemWidth == 0f || itemHeight == 0f;
                    item.ScaleSize(ref itemWidth, ref itemHeight, scaleFactor);
                    collapse = itemWidth < 0.5f || itemHeight < 0.5f;
                }
                if (collapse)
                {
                    item.Collapse();
                }
                else
                {
                    item.Bounds = new RectF(itemWidth, itemHeight);
                    if (!fixedHeight && itemHeight > totalHeight)
                    {
                        totalHeight = itemHeight;
                    }
                    totalWidth += itemWidth;
                    count++;
                }
            }
            if (count == 0)
            {
                // The retry works as in the vertical branch, using the full content width. Here an
                // explicit item height is rejected only when it is 0 or less.
                if (distribute || !fillsWidth || alignment != Alignment.Stretch)
                {
                    return;
                }
                for (int i = 0; i <= lastIndex; i++)
                {
                    LayoutItem item = items[i];
                    if (!item.IsParticipating)
                    {
                        continue;
                    }
                    bool collapse = false;
                    if (fixedHeight)
                    {
                        collapse |= itemHeight < LayoutMath.Round(item.Padding * scaleFactor);
                    }
                    else if (item.AutoHeight)
                    {
                        itemHeight = 0f;
                    }
                    else
                    {
                        itemHeight = item.Height * scaleFactor;
                        collapse |= itemHeight <= 0f;
                    }
                    itemWidth = width - horizontalInsets;
                    collapse |= itemWidth <= LayoutMath.Round(item.Margin * scaleFactor);
                    if (!collapse)
                    {
                        item.HasZeroSize = itemHeight == 0f;
                        item.ScaleSize(ref itemWidth, ref itemHeight, scaleFactor);
                        collapse = itemWidth < 0.5f || itemHeight < 0.5f;
                    }
                    if (collapse)
                    {
                        item.HasZeroSize = false;
                    }
                    else
                    {
                        item.Bounds = new RectF(itemWidth, itemHeight);
                        if (!fixedHeight && itemHeight > totalHeight)
                        {
                            totalHeight = itemHeight;
                        }
                        totalWidth += itemWidth;
                        count++;
                    }
                }
                if (count == 0)
                {
                    return;
                }
            }
            float spacing = 0f;
            float gaps;
            if (distribute)
            {
                gaps = width - horizontalInsets - totalWidth;
            }
            else
            {
                spacing = HorizontalSpacing * scaleFactor;
                gaps = spacing * (count - 1);
            }
            if (!fillsWidth)
            {
                width += totalWidth + gaps;
            }
            else if (alignment == Alignment.Stretch && !distribute)
            {
                // With no room left after spacing, all visible items are collapsed and nothing is
                // placed.
                float remaining = width - horizontalInsets - gaps;
                if (remaining <= 0f)
                {
                    for (int i = 0; i <= lastIndex; i++)
                    {
                        LayoutItem item = items[i];
                        if (!item.IsHidden)
                        {
                            item.Collapse();
                        }
                    }
                    return;
                }
                remaining -= totalWidth;
                // Extra or missing width is shared in proportion to the item widths, from the last
                // item back, so the first item takes the rounding remainder.
                if (Math.Abs(remaining) >= 0.7f)
                {
                    if (!fixedHeight)
                    {
                        totalHeight = 0f;
                    }
                    float previousTotal = totalWidth;
                    totalWidth = 0f;
                    for (int i = lastIndex; i >= 0; i--)
                    {
                        LayoutItem item = items[i];
                        if (item.IsHidden)
                        {
                            continue;
                        }
                        if (!fixedHeight)
                        {
                            itemHeight = item.AutoHeight ? 0f : item.RectHeight;
                        }
                        itemWidth = item.RectWidth;
                        float share = itemWidth * remaining / previousTotal;
                        previousTotal -= itemWidth;
                        remaining -= share;
                        itemWidth += share;
                        // An item shrunk below its scaled Margin is marked with a left of -1 and
                        // is collapsed while placing.
                        if (itemWidth < LayoutMath.Round(item.Margin * scaleFactor))
                        {
                            item.SetLeft(-1f);
                        }
                        else
                        {
                            item.ScaleSize(ref itemWidth, ref itemHeight, scaleFactor);
                            item.Bounds = new RectF(itemWidth, itemHeight);
                            if (!fixedHeight && itemHeight > totalHeight)
                            {
                                totalHeight = itemHeight;
                            }
                            totalWidth += itemWidth;
                        }
                    }
                    if (totalHeight == 0f)
                    {
                        return;
                    }
                }
            }
            if (!fixedHeight)
            {
                height += totalHeight;
                // With SecondaryAlignment Stretch, shorter items are raised to the height of the
                // tallest one.
                if (_secondaryAlignment == Alignment.Stretch)
                {
                    for (int i = 0; i <= lastIndex; i++)
                    {
                        LayoutItem item = items[i];
                        if (!item.IsHidden && item.RectLeft == 0f && item.RectHeight != totalHeight)
                        {
                            itemHeight = totalHeight;
                            itemWidth = item.RectWidth;
                            item.ScaleSize(ref itemWidth, ref itemHeight, scaleFactor);
                            item.Bounds = new RectF(itemWidth, itemHeight);
                        }
                    }
                }
            }
            float x = left;
            // Center and Far shift the first item by half or all of the width not used by items
            // and gaps.
            if (fillsWidth)
            {
                if (alignment == Alignment.Center)
                {
                    x += (width - horizontalInsets - totalWidth - gaps) / 2f;
                }
                else if (alignment == Alignment.Far)
                {
                    x += width - horizontalInsets - totalWidth - gaps;
                }
            }
            for (int i = 0; i <= lastIndex; i++)
            {
                // Horizontally, IsRightToLeft and Reverse both flip order, so setting both gives normal
                // order.
                LayoutItem item = items[reverseOrder ^ reverse ? lastIndex - i : i];
                if (item.IsHidden)
                {
                    continue;
                }
                if (item.RectLeft < 0f)
                {
                    item.Collapse();
                }
                else
                {
                    item.SetLeft(x);
                    x += item.RectWidth;
                    switch (_secondaryAlignment)
                    {
                        case Alignment.Near:
                        case Alignment.Stretch:
                            item.SetTop(top);
                            break;
                        case Alignment.Center:
                            // Center puts the item in the middle of the content height, and Far
                            // aligns its bottom edge to height - bottom.
                            item.SetTop((height - verticalInsets - item.RectHeight) / 2f + top);
                            break;
                        case Alignment.Far:
                            item.SetTop(height - bottom - item.RectHeight);
                            break;
                    }
                }
                // The even sharing of the Fill gap works as in the vertical branch.
                if (distribute)
                {
                    count--;
                    spacing = count > 0 ? gaps / count : 0f;
                    gaps -= spacing;
                }
                x += spacing;
            }
        }
    }
}
