/*
 * Rule engine contract: it owns a RuleCollection and an IRuleHolder store, attaches to and
 * detaches from target objects, raises RulesChanged and tooltip events, and brackets batches with
 * BeginUpdate and EndUpdate.
 */
using C1.Win.RulesManager;
using C1.Win.RulesManager.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

internal interface IRuleEngine
: IUpdatable, IDisposable, INotifyPropertyChanged {
    event ListChangedEventHandler RulesChanged;
    object Tag { get; }
    IEnumerable<string> FieldNames { get; }
    RuleCollection Rules { get; }
    CultureInfo Culture { get; }
    IRuleHolder Store { get; }
    void Attach(object target);
    void Detach(object target, bool force = false);
    bool IsAttached(object target);
    bool CanAttach(object target);
    void RaiseTooltipShowing(BeforeTooltipShowEventArgs e);
}
