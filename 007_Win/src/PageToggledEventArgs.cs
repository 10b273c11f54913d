/*
 * Carries a page and the expanded state given at construction; NewState and Page return those
 * values unchanged.
 */
using System;
using C1.Win.Accordion;

internal class PageToggledEventArgs : EventArgs
{
    private readonly bool _newExpandedState;
    private readonly C1AccordionPage _page;

    public PageToggledEventArgs(C1AccordionPage page,
        bool newExpandedState)
    {
        _page = page;
        _newExpandedState = newExpandedState;
    }

    public bool NewState => _newExpandedState;
    public C1AccordionPage Page => _page;
}
