/*
 * Sets the IsExpanded flag of accordion pages held in an observable collection, so that in
 * single-expansion mode one page is kept open and in multi-expansion mode pages can all be opened
 * or closed. No mode is stored: callers pass allowMultiSelection to each method. Out-of-range
 * indexes are either ignored or replaced by page 0.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using C1.Win.Accordion;

/// <summary>
/// Manages the selection logic in C1Accordion control
/// </summary>
internal class ExpandStateManager
{
    #region fields

	private readonly ObservableCollection<C1AccordionPage> _pageCollection = new ObservableCollection<C1AccordionPage>();
    #endregion //fields

    #region ctor
	#endregion

    #region public

    public ObservableCollection<C1AccordionPage> Pages
    {
        get { return _pageCollection; }
    }
    #endregion //public

    #region protected & internal

    public void SetSingleExpanded(bool allowMultiSelection, int selectedIndex = 0)
    {
        // An out-of-range index falls back to the first page rather than throwing.
        if (selectedIndex < 0 || selectedIndex >= Pages.Count)
        {
            selectedIndex = 0;
        }

        if (!allowMultiSelection && Pages.Count > 0)
        {
            Pages[selectedIndex].IsExpanded = true;
        }

        // In single mode every page except selectedIndex is collapsed; in multi mode the else
        // branch also collapses the selected page, so all pages end up collapsed.
        for (var i = 0; i < Pages.Count; i++)
        {   
            if (i != selectedIndex)
            {
                Pages[i].IsExpanded = false;
            }
            else if (allowMultiSelection)
                Pages[i].IsExpanded = false;
            
        }
    }

    public void EnsureOnePageExpanded(bool allowMultiSelection)
    {
        // Multi mode allows zero expanded pages, so the check applies only in single mode.
        if (!allowMultiSelection && Pages.Count > 0)
        {
            var itemsCount = Pages.Where(p => p.IsExpanded).Count();
            if (itemsCount == 0)
            {
                ExpandPage(0);
            }
        }
    }

    public void ApplyExpansionMode(bool allowMultiSelection)
    {
        if (allowMultiSelection)
        {
            foreach (var page in Pages)
            {
                page.IsExpanded = true;
            }
        }
        else
        {
            // For example, a pages state of collapsed, expanded, expanded becomes collapsed,
            // expanded, collapsed; if none were expanded, page 0 is opened.
            KeepOnlyFirstExpanded(allowMultiSelection);
            if (!Pages.Any(p => p.IsExpanded))
            {
                ExpandPage(0);
            }
        }
    }

    public void KeepOnlyFirstExpanded(bool allowMultiSelection)
    {
        if (!allowMultiSelection)
        {
            var itemCount = Pages.Where(p => p.IsExpanded).Count();
            if (itemCount > 1)
            {
                // ToList takes a snapshot of the expanded pages before any IsExpanded flag
                // changes, so the lazy filter is not re-evaluated mid-loop.
                Pages.Where(p => p.IsExpanded).Skip(1).ToList().ForEach(p => p.IsExpanded = false);
            }
        }
    }

    public void CollapsePage(int index)
    {
        if (index < 0 || index >= Pages.Count)
            return;
        Pages[index].IsExpanded = false;
    }

    public void ExpandPage(int index)
    {
        if (index < 0 || index >= Pages.Count)
            return;
        Pages[index].IsExpanded = true;
    }
    #endregion //protected & internal


}
