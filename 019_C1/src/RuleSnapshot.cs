/*
 * Records what a rule's cached value range depends on (its expression, the text of its AppliesTo
 * and whether its style has a gradient) together with that range. Matches compares these against a
 * live rule, so an unchanged rule keeps its range.
 */
using C1.Win.RulesManager;

internal class RuleSnapshot : IRuleMatcher
{
    #region Ctor
    public RuleSnapshot(IRule rule, ValueRange range)
    {
        if (rule != null)
        {
            _expression = rule.Expression;
            _appliesToString = rule.AppliesTo?.ToString();
            _hasGradient = rule.Style != null && rule.Style.Gradient != null;
            Evaluator = range;
        }
    }
    #endregion

    #region Public Properties
    public ValueRange Evaluator { get; private set; }
    #endregion

    #region Private fields
    private string _expression;
    private string _appliesToString;
    private bool _hasGradient;
    #endregion

    #region Public methods
    public bool Matches(IRule rule)
    {
        // A rule without AppliesTo never matches, so its snapshot is always rebuilt.
        if(rule == null || rule.AppliesTo == null)
        {
            return false;
        }

        return _expression == rule.Expression &&
               _appliesToString == rule.AppliesTo.ToString() &&
               _hasGradient == (rule.Style?.Gradient != null);
    }
    #endregion
}
