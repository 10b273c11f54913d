// Stand-in for the framework assembly UIAutomationTypes (System.Windows.Automation), which Mono 6.8
// lacks: the UI Automation identifiers (properties, events, patterns, control types, with the
// standard UIA ids), the enums and the event argument types that the parts' automation providers use.
using System;

namespace System.Windows.Automation
{
    /// <summary>
    /// A UI Automation identifier: its numeric id.
    /// </summary>
    public class AutomationIdentifier
    {
        /// <summary>
        /// Holds only the numeric id, unlike the framework class, which also has a ProgrammaticName
        /// and compares identifiers by id.
        /// </summary>
        internal AutomationIdentifier(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }

    public class AutomationProperty : AutomationIdentifier
    {
        internal AutomationProperty(int id) : base(id) { }
    }

    public class AutomationEvent : AutomationIdentifier
    {
        internal AutomationEvent(int id) : base(id) { }
    }

    public class AutomationPattern : AutomationIdentifier
    {
        internal AutomationPattern(int id) : base(id) { }
    }

    public class ControlType : AutomationIdentifier
    {
        private ControlType(int id) : base(id) { }

        public static readonly ControlType Button = new ControlType(50000);
        public static readonly ControlType CheckBox = new ControlType(50002);
        public static readonly ControlType ComboBox = new ControlType(50003);
        public static readonly ControlType Edit = new ControlType(50004);
        public static readonly ControlType ListItem = new ControlType(50007);
        public static readonly ControlType List = new ControlType(50008);
        public static readonly ControlType MenuItem = new ControlType(50011);
        public static readonly ControlType ScrollBar = new ControlType(50014);
        public static readonly ControlType Spinner = new ControlType(50016);
        public static readonly ControlType Tab = new ControlType(50018);
        public static readonly ControlType TabItem = new ControlType(50019);
        public static readonly ControlType Text = new ControlType(50020);
        public static readonly ControlType Tree = new ControlType(50023);
        public static readonly ControlType TreeItem = new ControlType(50024);
        public static readonly ControlType Group = new ControlType(50026);
        public static readonly ControlType Thumb = new ControlType(50027);
        public static readonly ControlType SplitButton = new ControlType(50031);
        public static readonly ControlType Pane = new ControlType(50033);
    }

    public static class AutomationElementIdentifiers
    {
        public static readonly AutomationEvent AutomationFocusChangedEvent = new AutomationEvent(20005);
        public static readonly AutomationEvent AsyncContentLoadedEvent = new AutomationEvent(20006);

        public static readonly AutomationProperty BoundingRectangleProperty = new AutomationProperty(30001);
        public static readonly AutomationProperty ControlTypeProperty = new AutomationProperty(30003);
        public static readonly AutomationProperty NameProperty = new AutomationProperty(30005);
        public static readonly AutomationProperty AcceleratorKeyProperty = new AutomationProperty(30006);
        public static readonly AutomationProperty HasKeyboardFocusProperty = new AutomationProperty(30008);
        public static readonly AutomationProperty IsKeyboardFocusableProperty = new AutomationProperty(30009);
        public static readonly AutomationProperty IsEnabledProperty = new AutomationProperty(30010);
        public static readonly AutomationProperty ClassNameProperty = new AutomationProperty(30012);
        public static readonly AutomationProperty HelpTextProperty = new AutomationProperty(30013);
        public static readonly AutomationProperty ClickablePointProperty = new AutomationProperty(30014);
        public static readonly AutomationProperty IsControlElementProperty = new AutomationProperty(30016);
        public static readonly AutomationProperty IsContentElementProperty = new AutomationProperty(30017);
        public static readonly AutomationProperty IsPasswordProperty = new AutomationProperty(30019);
        public static readonly AutomationProperty NativeWindowHandleProperty = new AutomationProperty(30020);
        public static readonly AutomationProperty ItemTypeProperty = new AutomationProperty(30021);
        public static readonly AutomationProperty IsOffscreenProperty = new AutomationProperty(30022);
        public static readonly AutomationProperty OrientationProperty = new AutomationProperty(30023);
        public static readonly AutomationProperty IsTogglePatternAvailableProperty = new AutomationProperty(30041);
    }

    public static class InvokePatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10000);
        public static readonly AutomationEvent InvokedEvent = new AutomationEvent(20009);
    }

    public static class SelectionPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10001);
    }

    public static class ValuePatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10002);
        public static readonly AutomationProperty ValueProperty = new AutomationProperty(30045);
    }

    public static class ScrollPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10004);
    }

    public static class ExpandCollapsePatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10005);
        public static readonly AutomationProperty ExpandCollapseStateProperty = new AutomationProperty(30070);
    }

    public static class SelectionItemPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10010);
        public static readonly AutomationEvent ElementRemovedFromSelectionEvent = new AutomationEvent(20011);
        public static readonly AutomationEvent ElementSelectedEvent = new AutomationEvent(20012);
    }

    public static class TextPatternIdentifiers
    {
        public static readonly AutomationEvent TextSelectionChangedEvent = new AutomationEvent(20014);
        public static readonly AutomationEvent TextChangedEvent = new AutomationEvent(20015);
    }

    public static class TogglePatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10015);
        public static readonly AutomationProperty ToggleStateProperty = new AutomationProperty(30086);
    }

    public static class TransformPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10016);
    }

    public static class ScrollItemPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10017);
    }

    public enum ExpandCollapseState
    {
        Collapsed = 0,
        Expanded = 1,
        PartiallyExpanded = 2,
        LeafNode = 3
    }

    public enum ToggleState
    {
        Off = 0,
        On = 1,
        Indeterminate = 2
    }

    public enum ScrollAmount
    {
        LargeDecrement = 0,
        SmallDecrement = 1,
        NoAmount = 2,
        LargeIncrement = 3,
        SmallIncrement = 4
    }

    public enum StructureChangeType
    {
        ChildAdded = 0,
        ChildRemoved = 1,
        ChildrenInvalidated = 2
    }

    public enum OrientationType
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2
    }

    public enum AsyncContentLoadedState
    {
        Beginning = 0,
        Progress = 1,
        Completed = 2
    }

    public class AutomationEventArgs : EventArgs
    {
        public AutomationEventArgs(AutomationEvent eventId)
        {
            EventId = eventId;
        }

        public AutomationEvent EventId { get; }
    }

    public sealed class AutomationPropertyChangedEventArgs : AutomationEventArgs
    {
        /// <summary>
        /// Passes null as the event, so EventId is null in this stub, whereas the framework sets it
        /// to AutomationElementIdentifiers.AutomationPropertyChangedEvent.
        /// </summary>
        public AutomationPropertyChangedEventArgs(AutomationProperty property, object oldValue, object newValue)
            : base(null)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public AutomationProperty Property { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public sealed class StructureChangedEventArgs : AutomationEventArgs
    {
        private readonly int[] _runtimeId;

        /// <summary>
        /// EventId is null in this stub; the framework gives
        /// AutomationElementIdentifiers.StructureChangedEvent.
        /// </summary>
        public StructureChangedEventArgs(StructureChangeType structureChangeType, int[] runtimeId)
            : base(null)
        {
            StructureChangeType = structureChangeType;
            _runtimeId = runtimeId;
        }

        public StructureChangeType StructureChangeType { get; }

        public int[] GetRuntimeId()
        {
            return (int[])_runtimeId?.Clone();
        }
    }

    public sealed class AsyncContentLoadedEventArgs : AutomationEventArgs
    {
        public AsyncContentLoadedEventArgs(AsyncContentLoadedState asyncContentLoadedState, double percentComplete)
            : base(AutomationElementIdentifiers.AsyncContentLoadedEvent)
        {
            AsyncContentLoadedState = asyncContentLoadedState;
            PercentComplete = percentComplete;
        }

        public AsyncContentLoadedState AsyncContentLoadedState { get; }
        public double PercentComplete { get; }
    }

    /// <summary>
    /// Thrown when a UI Automation action is asked of a disabled element.
    /// </summary>
    public class ElementNotEnabledException : InvalidOperationException
    {
        public ElementNotEnabledException()
            : base("The element is not enabled.")
        {
        }
    }
}
