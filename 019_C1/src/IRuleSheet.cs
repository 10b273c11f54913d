/*
 * Ordered rule storage bound to a calc engine, a culture and a formattable view; rules are read
 * back by index as ValueRange.
 */
using System.Collections;
using System.Collections.Generic;
using C1.CalcEngine;
using C1.Win.CoditionalFormatting;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Model;
using System.Globalization;

internal interface IRuleSheet
{
    CultureInfo Culture { get; set; }
    IFormattableView FormattableView { get; }        
    C1CalcEngine CalcEngine { get; }
    /// <summary>
    /// Each mutator takes an optional notify flag that defaults to true; Clear takes none.
    /// </summary>
    void InsertRule(int index, IRule rule, bool notify = true);
    void RemoveAt(int index, bool notify = true);
    void MoveRule(int oldIndex, int newIndex, bool notify = true);
    void ReplaceRule(int index, IRule rule, bool notify = true);
    void AddRules(IEnumerable<IRule> rules, bool notify = true);
    void Clear();
    void RemoveRules(IEnumerable<IRule> rules, bool notify = true);
    ValueRange GetRuleAt(int index);
}
