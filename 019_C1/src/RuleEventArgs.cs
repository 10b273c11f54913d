/*
 * Carries one rule, fixed at construction, as event data for handlers.
 */
using System;
using C1.Win.RulesManager;

internal class RuleEventArgs : EventArgs
{
  public RuleEventArgs(IRule rule)
  {
    Rule = rule;
  }
  public IRule Rule { get; private set; }
}
