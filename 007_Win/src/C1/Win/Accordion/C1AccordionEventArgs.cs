/*
 * Event-argument types for the accordion, each storing its constructor values in read-only
 * properties. The Changing variants derive from CancelEventArgs, so a handler can set Cancel to
 * refuse the change. The Changed variants only report a change that has already happened. The
 * expand-direction pair carries the old and new direction and the old and new orientation, and
 * derives a flag that says whether the orientation differs.
 */
namespace C1.Win.Accordion
{
    /// <summary>
    /// Carries the page and the expanded state it would move to; a handler sets Cancel to keep the
    /// current state.
    /// </summary>
    public class PageExpandStateChangingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public PageExpandStateChangingEventArgs(C1AccordionPage page,
            bool newExpandedState)
        {
            this.NewExpandedState = newExpandedState;
            this.Page = page;
        }

        public bool NewExpandedState { get; }
        public C1AccordionPage Page { get; }
    }

    /// <summary>
    /// Reports the page and the expanded state it has after the change; nothing here can undo it.
    /// </summary>
    public class PageExpandStateChangedEventArgs : System.EventArgs
    {
        public PageExpandStateChangedEventArgs(C1AccordionPage page,
            bool newExpandedState)
        {
            this.NewExpandedState = newExpandedState;
            this.Page = page;
        }

        public bool NewExpandedState { get; }
        public C1AccordionPage Page { get; }
    }

    public class ActivePageChangedEventArgs : System.EventArgs
    {
        public ActivePageChangedEventArgs(
          C1AccordionPage oldActivePage,
          C1AccordionPage newActivePage)
        {
            this.OldActivePage = oldActivePage;
            this.NewActivePage = newActivePage;
        }

        /// <summary>
        /// MaybeNull on both getters means either page may be null, so handlers must check before
        /// using them.
        /// </summary>
        public C1AccordionPage OldActivePage { [return: System.Diagnostics.CodeAnalysis.MaybeNull] get; }
        public C1AccordionPage NewActivePage { [return: System.Diagnostics.CodeAnalysis.MaybeNull] get; }
    }

    public class ExpandDirectionChangedEventArgs : System.EventArgs
    {
        public ExpandDirectionChangedEventArgs(
            ExpandDirection oldExpandDirection,
            ExpandDirection newExpandDirection,
            System.Windows.Forms.Orientation oldOrientation,
            System.Windows.Forms.Orientation newOrientation)
        {
            this.OldExpandDirection = oldExpandDirection;
            this.NewExpandDirection = newExpandDirection;
            this.OldOrientation = oldOrientation;
            this.NewOrientation = newOrientation;
        }

        public ExpandDirection OldExpandDirection { get; }
        public ExpandDirection NewExpandDirection { get; }
        public System.Windows.Forms.Orientation OldOrientation { get; }
        public System.Windows.Forms.Orientation NewOrientation { get; }
        /// <summary>
        /// True only when the two orientations differ; a direction change that keeps the same
        /// orientation yields false.
        /// </summary>
        public bool OrientationChanged { get { return this.OldOrientation != this.NewOrientation;  } }
    }

    public class ExpandDirectionChangingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public ExpandDirectionChangingEventArgs(
            ExpandDirection oldExpandDirection,
            ExpandDirection newExpandDirection,
            System.Windows.Forms.Orientation oldOrientation,
            System.Windows.Forms.Orientation newOrientation)
        {
            this.OldExpandDirection = oldExpandDirection;
            this.NewExpandDirection = newExpandDirection;
            this.OldOrientation = oldOrientation;
            this.NewOrientation = newOrientation;
        }

        public ExpandDirection OldExpandDirection { get; }
        public ExpandDirection NewExpandDirection { get; }
        public System.Windows.Forms.Orientation OldOrientation { get; }
        public System.Windows.Forms.Orientation NewOrientation { get; }
        /// <summary>
        /// Same test as OrientationChanged, but read before the change, so a handler can decide
        /// whether to cancel a change that would switch orientation.
        /// </summary>
        public bool OrientationChanging => this.OldOrientation != this.NewOrientation;
    }

    /// <summary>
    /// Carries the header's page and the kind of click; PageCloseButtonProvider raises it with
    /// HeaderClickType.Close.
    /// </summary>
    public class PageHeaderClickEventArgs : System.EventArgs
    {
        public PageHeaderClickEventArgs(
            C1AccordionPage page,
            HeaderClickType clickType)
        {
            this.Page = page;
            this.ClickType = clickType;
        }

        public HeaderClickType ClickType { get; }
        public C1AccordionPage Page { get; }
    }
}
