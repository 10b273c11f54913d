/*
 * Shared sizing constants, scroll step sizes and a table of named path icons for the accordion.
 * The icon table is built once in the static constructor from the size and padding properties.
 * Every Size property returns a new value on each read.
 */
using C1.Framework;
using System.Collections.Generic;
using System.Drawing;

internal class AccordionResources
{
    /// <summary>
    /// Default page dimensions, in pixels.
    /// </summary>
    public const int DefaultPageHeight = 30;

    public const int DefaultPageWidth = 200;

    public const int DefaultPageMinHeight = 200;

    /// <summary>
    /// Icons looked up by name. The table is filled by the static constructor, but it is a public,
    /// writable field.
    /// </summary>
    public static Dictionary<string, C1PathIcon> Icons;

    public static Size DefaultSize => new Size(200, 200);

    public static Size IconSize => new Size(20, 20);

    public static Size ExpandedSize => new Size(200, 300);

    /// <summary>
    /// Width is the step on the horizontal axis and Height the step on the vertical one, in pixels.
    /// The scroll provider turns them into a percent of the scroll range.
    /// </summary>
    public static Size SmallScrollStep => new Size(10, 10);

    /// <summary>
    /// Pixel step for large scrolls, used the same way as SmallScrollStep.
    /// </summary>
    public static Size LargeScrollStep => new Size(100, 100);

    public static Thickness IconPadding => new Thickness(5);

    /// <summary>
    /// Runs once, before the class is first used. Each icon gets the same 20 by 20 size and 5
    /// padding; five icons take template path data and EmptyIcon takes inline path data.
    /// </summary>
    static AccordionResources()
    {
        var dictionary = new Dictionary<string, C1PathIcon>
         {
            {
                "VerticalExpandIcon",
                new C1PathIcon
                {
                    Size = IconSize,
                    Padding = IconPadding,
                    Data = C1IconTemplate.ArrowDown2
                }
            },
            {
                "VerticalCollapseIcon",
                new C1PathIcon
                {
                    Size = IconSize,
                    Padding = IconPadding,
                    Data = C1IconTemplate.ArrowUp2
                }
            },
            {
                "HorizontalExpandIcon",
                new C1PathIcon
                {
                    Size = IconSize,
                    Padding = IconPadding,
                    Data = C1IconTemplate.ArrowRight
                }
            },
            {
                "HorizontalCollapseIcon",
                new C1PathIcon
                {
                    Size = IconSize,
                    Padding = IconPadding,
                    Data = C1IconTemplate.ArrowLeft
                }
            },
            {
                "CloseIcon",
                new C1PathIcon
                {
                    Size = IconSize,
                    Padding = IconPadding,
                    Data = C1IconTemplate.ColumnPickerClearIcon
                }
            },
            {
                "EmptyIcon",
                new C1PathIcon
                {
                    Size = IconSize,
                    Padding = IconPadding,
                    Data = "m 109.7325,152.06583 c 0,1.40117 0,2.80234 0,4.20351 h 4.2035 c 0,-1.40117 0,-2.80234 0,-4.20351 -1.40117,0 -2.80233,0 -4.2035,0 z m 0.70059,0.46706 h 2.80233 l -1.40116,1.40117 z m -0.23353,0.23353 1.40117,1.40117 -1.40117,1.40116 z m 3.26938,0 v 2.80233 l -1.40116,-1.40116 z m -1.63468,1.63469 1.40116,1.40117 h -2.80233 z"
                }
            }
        };
        Icons = dictionary;
    }
}
