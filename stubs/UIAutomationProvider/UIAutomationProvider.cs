// Stand-in for the framework assembly UIAutomationProvider (System.Windows.Automation.Provider), which
// Mono 6.8 lacks: the provider interfaces the parts' automation providers implement, and
// AutomationInteropProvider. No UI Automation core runs here, so WM_GETOBJECT gets no answer from
// ReturnRawElementProvider, and a window's host provider describes the Windows Forms control itself.
using System.Drawing;
using System.Windows.Forms;

namespace System.Windows.Automation.Provider
{
    /// <summary>
    /// Only two of the framework's ProviderOptions flags are defined here. The framework also has
    /// ClientSideProvider, NonClientAreaProvider, OverrideProvider and ProviderOwnsSetFocus.
    /// </summary>
    [Flags]
    public enum ProviderOptions
    {
        ServerSideProvider = 2,
        UseComThreading = 32
    }

    public enum NavigateDirection
    {
        Parent = 0,
        NextSibling = 1,
        PreviousSibling = 2,
        FirstChild = 3,
        LastChild = 4
    }

    public interface IRawElementProviderSimple
    {
        ProviderOptions ProviderOptions { get; }
        object GetPatternProvider(int patternId);
        object GetPropertyValue(int propertyId);
        IRawElementProviderSimple HostRawElementProvider { get; }
    }

    public interface IRawElementProviderFragment : IRawElementProviderSimple
    {
        IRawElementProviderFragment Navigate(NavigateDirection direction);
        int[] GetRuntimeId();
        Rect BoundingRectangle { get; }
        IRawElementProviderSimple[] GetEmbeddedFragmentRoots();
        void SetFocus();
        IRawElementProviderFragmentRoot FragmentRoot { get; }
    }

    public interface IRawElementProviderFragmentRoot : IRawElementProviderFragment
    {
        IRawElementProviderFragment ElementProviderFromPoint(double x, double y);
        IRawElementProviderFragment GetFocus();
    }

    public interface IInvokeProvider
    {
        void Invoke();
    }

    public interface IToggleProvider
    {
        void Toggle();
        ToggleState ToggleState { get; }
    }

    public interface IExpandCollapseProvider
    {
        void Expand();
        void Collapse();
        ExpandCollapseState ExpandCollapseState { get; }
    }

    public interface ISelectionProvider
    {
        IRawElementProviderSimple[] GetSelection();
        bool CanSelectMultiple { get; }
        bool IsSelectionRequired { get; }
    }

    public interface ISelectionItemProvider
    {
        void Select();
        void AddToSelection();
        void RemoveFromSelection();
        bool IsSelected { get; }
        IRawElementProviderSimple SelectionContainer { get; }
    }

    public interface IScrollProvider
    {
        void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount);
        void SetScrollPercent(double horizontalPercent, double verticalPercent);
        double HorizontalScrollPercent { get; }
        double VerticalScrollPercent { get; }
        double HorizontalViewSize { get; }
        double VerticalViewSize { get; }
        bool HorizontallyScrollable { get; }
        bool VerticallyScrollable { get; }
    }

    public interface IScrollItemProvider
    {
        void ScrollIntoView();
    }

    public interface IValueProvider
    {
        void SetValue(string value);
        string Value { get; }
        bool IsReadOnly { get; }
    }

    public interface ITransformProvider
    {
        void Move(double x, double y);
        void Resize(double width, double height);
        void Rotate(double degrees);
        bool CanMove { get; }
        bool CanResize { get; }
        bool CanRotate { get; }
    }

    public static class AutomationInteropProvider
    {
        /// <summary>
        /// The first entry of a runtime id that the provider makes unique by the entries after it.
        /// </summary>
        public const int AppendRuntimeId = 3;

        /// <summary>
        /// The answer to WM_GETOBJECT for the provider: no UI Automation core runs here, so none.
        /// </summary>
        public static IntPtr ReturnRawElementProvider(IntPtr hwnd, IntPtr wParam, IntPtr lParam, IRawElementProviderSimple el)
        {
            // This stub always returns zero, so the window answers as if it had no provider. The
            // framework's method hands the provider to the UI Automation core and returns the
            // result that WndProc should give back.
            return IntPtr.Zero;
        }

        /// <summary>
        /// The provider of the window itself: the Windows Forms control with that handle.
        /// </summary>
        public static IRawElementProviderSimple HostProviderFromHandle(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
                throw new ArgumentException("The window handle is zero.", nameof(hwnd));
            // In the framework this host provider comes from the UI Automation core. Here it reads
            // its properties from the Windows Forms control with that handle and offers no
            // patterns.
            return new HostProvider(hwnd);
        }

        private sealed class HostProvider : IRawElementProviderSimple
        {
            private readonly IntPtr _hwnd;

            public HostProvider(IntPtr hwnd)
            {
                _hwnd = hwnd;
            }

            public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider;

            public IRawElementProviderSimple HostRawElementProvider => null;

            public object GetPatternProvider(int patternId)
            {
                return null;
            }

            public object GetPropertyValue(int propertyId)
            {
                Control control = Control.FromHandle(_hwnd);
                if (propertyId == AutomationElementIdentifiers.NativeWindowHandleProperty.Id)
                    return _hwnd.ToInt32();
                if (control == null)
                    return null;
                if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
                    return control.AccessibleName ?? control.Text;
                if (propertyId == AutomationElementIdentifiers.BoundingRectangleProperty.Id)
                {
                    Rectangle r = control.RectangleToScreen(control.ClientRectangle);
                    return new double[] { r.X, r.Y, r.Width, r.Height };
                }
                if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
                    return control.Enabled;
                if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
                    return !control.Visible;
                if (propertyId == AutomationElementIdentifiers.HasKeyboardFocusProperty.Id)
                    return control.Focused;
                if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
                    return control.CanFocus;
                if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
                    return control.GetType().Name;
                return null;
            }
        }
    }
}
