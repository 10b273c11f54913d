using System.Collections.Generic;
using C1.Framework;
using C1.Win.Themes;

/// <summary>
/// A value editor whose drop-down parts take the theme of the control they are in.
/// </summary>
internal interface IDropDownValueEditor
{
    void ApplyTheme(BaseThemeProvider themeProvider);
}

/// <summary>
/// A filter UI that takes the data filter's theme.
/// </summary>
internal interface IThemedStyleTarget
{
    void ApplyStyle(C1.Win.DataFilter.Styles.DataFilterTheme theme);
}

/// <summary>
/// A filter UI that lists its focusable elements in keyboard order.
/// </summary>
internal interface IElementListProvider
{
    List<Element> GetVisibleElements();
}

/// <summary>
/// The panel of filters, which orders the keyboard navigation between them.
/// </summary>
internal interface IFilterPanelHost
{
    Element GetNextVisibleElement(Element header);
    Element GetPreviousVisibleElement(Element header);
    List<Element> GetVisibleElements();
}
