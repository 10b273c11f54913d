/*
 * Tooltip host for rules that shows and hides itself, lists its elements and items, and raises
 * TooltipShowing with BeforeTooltipShowEventArgs.
 */
using System.ComponentModel.Design;

using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Styles;
using System;
using System.Collections;
using System.Collections.Generic;

internal interface ITooltipRulesHost : IStyledControl, IDisposable {
    IViewOptions Options { get; }
    void Show();
    void Hide();
    List<Element> GetElements();
    ArrayList GetItems();
    event EventHandler<BeforeTooltipShowEventArgs> TooltipShowing;
}
