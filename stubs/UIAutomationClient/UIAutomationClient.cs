// Stand-in for the framework assembly UIAutomationClient (System.Windows.Automation), which Mono 6.8
// lacks: the client pattern classes whose identifiers the parts' automation providers name.
namespace System.Windows.Automation
{
    /// <summary>
    /// Only the pattern identifiers are here. In the framework these pattern classes also have
    /// instances, got from an AutomationElement, that carry the pattern's methods and properties.
    /// </summary>
    public static class InvokePattern
    {
        public static readonly AutomationPattern Pattern = InvokePatternIdentifiers.Pattern;
    }

    public static class ExpandCollapsePattern
    {
        public static readonly AutomationPattern Pattern = ExpandCollapsePatternIdentifiers.Pattern;
    }

    public static class ScrollPattern
    {
        public static readonly AutomationPattern Pattern = ScrollPatternIdentifiers.Pattern;
    }

    public static class ScrollItemPattern
    {
        public static readonly AutomationPattern Pattern = ScrollItemPatternIdentifiers.Pattern;
    }

    public static class SelectionItemPattern
    {
        public static readonly AutomationPattern Pattern = SelectionItemPatternIdentifiers.Pattern;
        public static readonly AutomationEvent ElementSelectedEvent = SelectionItemPatternIdentifiers.ElementSelectedEvent;
        public static readonly AutomationEvent ElementRemovedFromSelectionEvent = SelectionItemPatternIdentifiers.ElementRemovedFromSelectionEvent;
    }
}
