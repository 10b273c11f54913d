// The part's own enums and page interface that its files use and did not hold.
namespace C1.Win.Accordion
{
    /// <summary>Where the content of an expanded page lies relative to its header.</summary>
    public enum ExpandDirection { Down, Up, Left, Right }

    /// <summary>Whether a header icon follows the accordion's PageSettings or overrides them.</summary>
    public enum IconsDisplayMode { Inherit, ShowAlways, HideAlways }

    /// <summary>Which part of a page header was clicked.</summary>
    public enum HeaderClickType { Expand, Close }

    /// <summary>Page expand/collapse animation.</summary>
    public enum Animation { Off }

    /// <summary>Visibility of the accordion's scroll bar.</summary>
    public enum ScrollBarVisibility { Auto }

    /// <summary>How a page scrolls its content.</summary>
    public enum ScrollContent { Autosize }

    /// <summary>Glyphs drawn by GlyphImageCache.</summary>
    internal enum Glyphs
    {
        Collapsed, CollapsedHot, CollapsedPressed, Expanded, ExpandedHot, ExpandedPressed, SpinArrowUp, SpinArrowDown,
        Equal, NotEqual, GreaterThan, GreaterThanOrEqual, LessThan, LessThanOrEqual, EqualText, NotEqualText,
        Contains, StartsWith, EndsWith, IsOneOf
    }

    /// <summary>A page of the accordion.</summary>
    internal interface IAccordionPage { }
}

/// <summary>The parts of a page header whose visibility can be set.</summary>
internal enum HeaderSection { Icon, ExpandButton, CloseButton }

/// <summary>The side of the page a header lies on: flat on top, or turned on the left or right.</summary>
internal enum HeaderPosition { Top, Left, Right }
