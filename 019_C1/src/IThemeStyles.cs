/*
 * Pair of base styles for normal and hover display.
 */
using C1.Win.Themes;

internal interface IThemeStyles
{
    BaseStyle NormalStyle { get;  }
    BaseStyle HoverStyle { get; }
}
