// Stand-in for the maker's UI Automation helpers (C1.Win.Accessibility.UiAutomationExt): raising UIA
// events for a provider, and converting rectangles to the forms UIA uses. No UI Automation client
// runs under Mono, so an event has no one to notify.
using System.Drawing;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;

namespace C1.Win.Accessibility
{
    public static class UiAutomationExt
    {
        /// <summary>
        /// Reports a property change of the provider to UI Automation clients: there are none here.
        /// </summary>
        public static void RaiseUiaEvent(this IRawElementProviderSimple provider, AutomationPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Reports a change in the provider's children to UI Automation clients: there are none here.
        /// </summary>
        public static void RaiseUiaEvent(this IRawElementProviderSimple provider, StructureChangedEventArgs e)
        {
        }

        /// <summary>
        /// Raises a UI Automation event of the provider for its clients: there are none here.
        /// </summary>
        public static void RaiseUiaEvent(this IRawElementProviderSimple provider, AutomationEvent eventId, AutomationEventArgs e = null)
        {
        }

        public static Rect ToRect(this Rectangle rectangle)
        {
            return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        /// <summary>
        /// The rectangle as UIA's bounding-rectangle value: left, top, width, height.
        /// </summary>
        public static double[] ToDouble(this Rectangle rectangle)
        {
            return new double[] { rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height };
        }

        public static Rectangle ToRectangle(this Rect rect)
        {
            return rect.IsEmpty ? Rectangle.Empty : new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }
    }
}
