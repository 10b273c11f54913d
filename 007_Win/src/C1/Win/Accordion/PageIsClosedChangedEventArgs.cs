/*
 * Reports that a page's closed state changed, carrying the page and the closed value it now has.
 */
using System;

namespace C1.Win.Accordion
{
    public class PageIsClosedChangedEventArgs : EventArgs
    {
        public PageIsClosedChangedEventArgs(C1AccordionPage page,
            bool newClosedState)
        {
            this.NewClosedState = newClosedState;
            this.Page = page;
        }

        public bool NewClosedState { get; }
        public C1AccordionPage Page { get; }
    }
}
