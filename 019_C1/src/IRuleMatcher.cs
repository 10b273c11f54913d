/*
 * Decides whether an IRule matches and exposes its ValueRange evaluator.
 */
using C1.Win.RulesManager;

internal interface IRuleMatcher
{
    bool Matches(IRule rule);
    ValueRange Evaluator { get; }
}
