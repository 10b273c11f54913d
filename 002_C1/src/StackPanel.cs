/*
 * Measures and arranges a StackPanel's children in one pass inside ScaleSize. Children are sized
 * first, optionally stretched to the largest child, and then positioned in a single line or in
 * wrapped columns or rows. A dimension passed as 0 is unbounded and grows to fit the content,
 * while a positive one is a fixed limit that causes wrapping. Packing, StretchWidth and
 * StretchHeight only store state and call RequestLayout, so new values take effect on the next
 * measure.
 */
using System.Collections.Generic;
using C1.Util.DX;

/// <summary>
/// Lays children out in a row or column, optionally wrapping when a size is fixed, stretching to
/// the largest child, and mirroring when IsRightToLeft is set.
/// </summary>
internal class StackPanel : LayoutContainer
{
  /// <summary>
  /// TopToBottom and BottomToTop produce columns; any other value produces a row.
  /// </summary>
  private PackMode packing;

  public StackPanel()
  {
  }

  public PackMode Packing
  {
    get => packing;
    set
    {
      if (packing == value)
        return;
      packing = value;
      RequestLayout();
    }
  }

  /// <summary>
  /// Stored in the shared LayoutItem flags field under StretchWidthFlag, as StretchHeight uses
  /// StretchHeightFlag.
  /// </summary>
  public bool StretchWidth
  {
    get => HasFlags(StretchWidthFlag);
    set
    {
      if (!UpdateFlag(StretchWidthFlag, value))
        return;
      RequestLayout();
    }
  }

  public bool StretchHeight
  {
    get => HasFlags(StretchHeightFlag);
    set
    {
      if (!UpdateFlag(StretchHeightFlag, value))
        return;
      RequestLayout();
    }
  }

  /// <summary>
  /// Returns at once when the cached size can be reused. Otherwise width and height are in-out: 0
  /// means unbounded and receives the content size plus insets, while a positive value is a fixed
  /// limit returned unchanged.
  /// </summary>
  internal override void ScaleSize(ref float width, ref float height, float scale)
  {
    if (TryReuseSize(ref width, ref height, scale))
      return;
    bool flag1 = width > 0.0f;
    bool flag2 = height > 0.0f;
    bool aw = IsRightToLeft;
    float x3;
    float y3;
    float wx;
    float wy;
    // Below, x3 and y3 serve as the content origin, and x3+wx and y3+wy as the total horizontal
    // and vertical insets at this scale and direction.
    Insets.GetExtents(out x3, out y3, out wx, out wy, scale, aw);
    float num1 = x3 + wx;
    float num2 = y3 + wy;
    float val2_1 = 0.0f;
    float val2_2 = 0.0f;
    int num3 = 0;
    // val2_1 and val2_2 hold the space left inside the insets for fixed dimensions; less than half
    // a unit in either collapses every child and keeps the given size.
    if (!flag1)
    {
      width = num1;
    }
    else
    {
      val2_1 = width - num1;
      num3 = val2_1 < 0.5f ? 1 : num3;
    }
    if (!flag2)
    {
      height = num2;
    }
    else
    {
      val2_2 = height - num2;
      num3 = val2_2 < 0.5f ? 1 : num3;
    }
    // num4 is the last child index, so an empty panel skips every loop below.
    IList<LayoutItem> collection = Items.ItemList;
    int num4 = collection.Count - 1;
    if (num3 != 0)
    {
      for (int index = 0; index <= num4; ++index)
        collection[index].Collapse();
    }
    else
    {
      float num5 = 0.0f;
      float num6 = 0.0f;
      float num7 = VerticalSpacing * scale;
      float num8 = HorizontalSpacing * scale;
      float num9 = 0.0f;
      float num10 = 0.0f;
      for (int index = 0; index <= num4; ++index)
      {
        LayoutItem item = collection[index];
        if (item.IsParticipating)
        {
          // Each participating child is sized on its own: an auto dimension is passed as 0 so the
          // child measures it, a fixed one is scaled, and anything under half a unit collapses the
          // child.
          num3 = 0;
          if (item.AutoWidth)
          {
            num5 = 0.0f;
          }
          else
          {
            num5 = item.Width * scale;
            num3 = num5 < 0.5f ? 1 : num3;
          }
          if (item.AutoHeight)
          {
            num6 = 0.0f;
          }
          else
          {
            num6 = item.Height * scale;
            num3 = num6 < 0.5f ? 1 : num3;
          }
          if (num3 == 0)
          {
            // Records that the child was measured with an unbounded dimension, which lets
            // RequestLayout climb through it.
            item.HasZeroSize = num5 == 0.0f || num6 == 0.0f;
            item.ScaleSize(ref num5, ref num6, scale);
            num3 = num5 < 0.5f || num6 < 0.5f ? 1 : num3;
          }
          if (num3 != 0)
          {
            item.Collapse();
          }
          else
          {
            // Only the size is settled here, with positions set later by SetLeft and SetTop; num9
            // and num10 track the widest and tallest child.
            item.Bounds = new RectF(num5, num6);
            if (num9 < num5)
              num9 = num5;
            if (num10 < num6)
              num10 = num6;
          }
        }
      }
      // When no child got a size, unbounded dimensions stay at the insets alone.
      if (num9 == 0.0f)
        return;
      bool flag3 = HasFlags(StretchWidthFlag);
      bool flag4 = HasFlags(StretchHeightFlag);
      // Stretching gives every visible child the widest or tallest size in the stretched dimension
      // and keeps the other one (0 again if auto), re-measuring only children whose stretched size
      // differs.
      if (flag3 | flag4)
      {
        for (int index = 0; index <= num4; ++index)
        {
          LayoutItem item = collection[index];
          if (!item.IsHidden)
          {
            if (flag3)
              num5 = num9;
            else if (item.AutoWidth)
              num5 = 0.0f;
            else
              num5 = item.RectWidth;
            if (flag4)
              num6 = num10;
            else if (item.AutoHeight)
              num6 = 0.0f;
            else
              num6 = item.RectHeight;
            if (flag3 && num5 != item.RectWidth || flag4 && num6 != item.RectHeight)
            {
              item.ScaleSize(ref num5, ref num6, scale);
              item.Bounds = new RectF(num5, num6);
            }
          }
        }
      }
      // Placement starts at the inset origin; num7 and num8 are the scaled vertical and horizontal
      // spacing.
      float left = x3;
      float y4 = y3;
      bool forward = packing == PackMode.TopToBottom;
      if (forward || packing == PackMode.BottomToTop)
      {
        // Unbounded height gives a single column; with IsRightToLeft set, children align to the column's
        // right edge.
        if (!flag2)
        {
          // Column width becomes the larger of the available width and the widest child, and
          // height is the sum of heights plus spacing between them; e.g. heights 20 and 30 with
          // spacing 5 give 55.
          for (int index = 0; index <= num4; ++index)
          {
            LayoutItem item = collection[forward ? index : num4 - index];
            if (!item.IsHidden)
            {
              item.SetLeft(left);
              item.SetTop(y4);
              y4 += item.RectHeight + num7;
              num5 = item.RectWidth;
              if (val2_1 < num5)
                val2_1 = num5;
            }
          }
          if (aw)
          {
            for (int index = 0; index <= num4; ++index)
            {
              LayoutItem item = collection[index];
              if (!item.IsHidden)
                item.SetLeft(left + val2_1 - item.RectWidth);
            }
          }
          val2_2 = y4 - y3 - num7;
        }
        else if (!aw)
        {
          // Bounded height wraps into columns left to right, with val2_2 becoming the bottom limit
          // and num14 tracking the right edge of the widest item in the current column. An item
          // that would cross the limit starts a new column one spacing further right unless it is
          // already first in its column. An item taller than the limit therefore gets a column of
          // its own.
          float num14 = x3;
          val2_2 += y3;
          if (forward)
          {
            for (int index = 0; index <= num4; ++index)
            {
              LayoutItem item = collection[index];
              if (!item.IsHidden)
              {
                num5 = item.RectWidth;
                num6 = item.RectHeight;
                if (y4 + num6 > val2_2 && y4 > y3)
                {
                  y4 = y3;
                  num14 += num8;
                  left = num14;
                  num14 += num5;
                }
                else if (num14 < left + num5)
                  num14 = left + num5;
                item.SetLeft(left);
                item.SetTop(y4);
                y4 += num6 + num7;
              }
            }
          }
          else
          {
            // BottomToTop keeps index order but fills each column upward from the bottom limit.
            y4 = val2_2;
            for (int index = 0; index <= num4; ++index)
            {
              LayoutItem item = collection[index];
              if (!item.IsHidden)
              {
                num5 = item.RectWidth;
                num6 = item.RectHeight;
                if (y4 - num6 < y3 && y4 < val2_2)
                {
                  y4 = val2_2;
                  num14 += num8;
                  left = num14;
                  num14 += num5;
                }
                else if (num14 < left + num5)
                  num14 = left + num5;
                item.SetLeft(left);
                y4 -= num6;
                item.SetTop(y4);
                y4 -= num7;
              }
            }
          }
          val2_1 = num14 - x3;
        }
        else
        {
          // Right-to-left wrapping builds columns leftward from 0 in negative coordinates, placing
          // each item at left minus its width so it is right-aligned in its column; num15 tracks
          // the leftmost edge.
          left = 0.0f;
          float num15 = 0.0f;
          val2_2 += y3;
          if (forward)
          {
            for (int index = 0; index <= num4; ++index)
            {
              LayoutItem item = collection[index];
              if (!item.IsHidden)
              {
                num5 = item.RectWidth;
                num6 = item.RectHeight;
                if (y4 + num6 > val2_2 && y4 > y3)
                {
                  y4 = y3;
                  num15 -= num8;
                  left = num15;
                  num15 -= num5;
                }
                else if (num15 > left - num5)
                  num15 = left - num5;
                item.SetLeft(left - num5);
                item.SetTop(y4);
                y4 += num6 + num7;
              }
            }
          }
          else
          {
            y4 = val2_2;
            for (int index = 0; index <= num4; ++index)
            {
              LayoutItem item = collection[index];
              if (!item.IsHidden)
              {
                num5 = item.RectWidth;
                num6 = item.RectHeight;
                if (y4 - num6 < y3 && y4 < val2_2)
                {
                  y4 = val2_2;
                  num15 -= num8;
                  left = num15;
                  num15 -= num5;
                }
                else if (num15 > left - num5)
                  num15 = left - num5;
                item.SetLeft(left - num5);
                y4 -= num6;
                item.SetTop(y4);
                y4 -= num7;
              }
            }
          }
          // The content width is -num15, and every child shifts right by x3 plus that width so the
          // leftmost column starts at x3; e.g. one column with widths 30 and 20 puts the items at
          // x3 and x3+10.
          val2_1 = -num15;
          num15 = x3 + val2_1;
          for (int index = 0; index <= num4; ++index)
          {
            LayoutItem item = collection[index];
            if (!item.IsHidden)
              item.SetLeft(item.RectLeft + num15);
          }
        }
      }
      else
      {
        // Any packing other than the two vertical ones lays out rows; forward order is
        // LeftToRight, and IsRightToLeft reverses it.
        bool flag5 = packing == PackMode.LeftToRight;
        // IsRightToLeft reverses horizontal order.
        if (aw)
          flag5 = !flag5;
        if (!flag1)
        {
          // Unbounded width gives one row whose height is the larger of the available height and
          // the tallest child, and whose width is the sum of widths plus spacing between them.
          for (int index = 0; index <= num4; ++index)
          {
            LayoutItem item = collection[flag5 ? index : num4 - index];
            if (!item.IsHidden)
            {
              item.SetLeft(left);
              item.SetTop(y4);
              left += item.RectWidth + num8;
              num6 = item.RectHeight;
              if (val2_2 < num6)
                val2_2 = num6;
            }
          }
          val2_1 = left - x3 - num8;
        }
        else
        {
          // Bounded width wraps into rows as the columns above do: num16 tracks the bottom of the
          // tallest item in the current row, and a new row begins one spacing below it; reversed
          // order fills each row leftward from the right limit.
          float num16 = y3;
          val2_1 += x3;
          if (flag5)
          {
            for (int index = 0; index <= num4; ++index)
            {
              LayoutItem item = collection[index];
              if (!item.IsHidden)
              {
                num5 = item.RectWidth;
                num6 = item.RectHeight;
                if (left + num5 > val2_1 && left > x3)
                {
                  left = x3;
                  num16 += num7;
                  y4 = num16;
                  num16 += num6;
                }
                else if (num16 < y4 + num6)
                  num16 = y4 + num6;
                item.SetLeft(left);
                item.SetTop(y4);
                left += num5 + num8;
              }
            }
          }
          else
          {
            left = val2_1;
            for (int index = 0; index <= num4; ++index)
            {
              LayoutItem item = collection[index];
              if (!item.IsHidden)
              {
                num5 = item.RectWidth;
                num6 = item.RectHeight;
                if (left - num5 < x3 && left < val2_1)
                {
                  left = val2_1;
                  num16 += num7;
                  y4 = num16;
                  num16 += num6;
                }
                else if (num16 < y4 + num6)
                  num16 = y4 + num6;
                item.SetTop(y4);
                left -= num5;
                item.SetLeft(left);
                left -= num8;
              }
            }
          }
          val2_2 = num16 - y3;
        }
      }
      // Only unbounded dimensions grow by the content extent; fixed ones return as they were
      // passed.
      if (!flag1)
        width += val2_1;
      if (flag2)
        return;
      height += val2_2;
    }
  }
}
